namespace Dalvato.renrelor.web
{
    /// <summary>
    /// A PDF a QR code points to: Resource is its address.
    /// </summary>
    public class QRpdf
    {
        public string Resource { get; set; }
    }
}
