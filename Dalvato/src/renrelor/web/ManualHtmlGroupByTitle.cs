using System.Collections.Generic;

namespace Dalvato.renrelor.web
{
    /// <summary>
    /// One row per manual title, with one ManualHtml per language.
    /// </summary>
    public class ManualHtmlGroupByTitle
    {
        public string Title { get; set; }
        public string Families { get; set; }
        public List<ManualHtml> ManualHtmls { get; set; }
    }
}
