namespace Dalvato.renrelor.web
{
    /// <summary>
    /// An HTML manual a QR code points to; the same fields as ManualHtml, copied into it field by
    /// field.
    /// </summary>
    public class QRhtml
    {
        public string Doc_id { get; set; }
        public string Name { get; set; }
        public string Release_date { get; set; }
        public string Lang { get; set; }
        public string Size { get; set; }
        public string Type { get; set; }
        public string Resource { get; set; }
        public string Download { get; set; }
    }
}
