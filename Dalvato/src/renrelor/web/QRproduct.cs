namespace Dalvato.renrelor.web
{
    /// <summary>
    /// A product a QR code points to: Resource is its part number.
    /// </summary>
    public class QRproduct
    {
        public string Resource { get; set; }
    }
}
