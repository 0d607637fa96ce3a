namespace Dalvato.renrelor.web
{
    /// <summary>
    /// The content of a Digital Academy post: Content_type "D" is a PDF, "V" a video.
    /// </summary>
    public class DigitalAcademyContent
    {
        public string Content_type { get; set; }
        public string Content_url { get; set; }
    }
}
