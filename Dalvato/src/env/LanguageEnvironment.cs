/*
 * Returns the support introduction and footnote texts for a language code. Only "it" and "de" get
 * their own text; "en" and any other code fall back to English.
 */
namespace Dalvato.env
{
    class LanguageEnvironment
    {
        public const string SUPPORT_EN = "The Dalvato Technical Support Team is available to answer to your questions on our products, functionalities, applications and services.\nHere are our contact details:"; 
        public const string SUPPORT_DE = "Das Dalvato Technical Support Team steht Ihnen für Fragen rund um unsere Produkte, Funktionalitäten, Anwendungen und Services zur Verfügung.\nHier sind unsere Kontaktdaten:";
        public const string SUPPORT_IT = "Il team di supporto tecnico Dalvato è disponibile per rispondere alle vostre domande sui nostri prodotti, funzionalità, applicazioni e servizi.\nQuesti sono i nostri contatti:";
        public const string PS_EN = "*Programmable Technical Support is reserved to developers / system integrators for applications written in standard IEC61131-3 programming languages(industrial control programming standard)";
        public const string PS_DE = "* Programmierbarer technischer Support ist für Entwickler / Systemintegratoren für Anwendungen reserviert, die in den Standard-Programmiersprachen IEC61131-3 geschrieben sind.";
        public const string PS_IT = "*Programmable Technical Support è riservato agli sviluppatori / sistemi di integrazione per applicazioni scritte in standard IEC61131-3 programming languages(industrial control programming standard)";
        public const string ENGLISH = "en";

        /// <summary>
        /// For example, "de" returns SUPPORT_DE, while "fr" or null keep the SUPPORT_EN initial
        /// value because no case matches.
        /// </summary>
        public static string getSupport(string langCode)
        {
            string localizedText = SUPPORT_EN;
            switch (langCode)
            {
                case "it":
                    localizedText = SUPPORT_IT;
                    break;
                case "de":
                    localizedText = SUPPORT_DE;
                    break;
                // Gives the same result as the fallback; listed so English is handled explicitly.
                case ENGLISH:
                    localizedText = SUPPORT_EN;
                    break;
            }
            return localizedText;
        }
        
        /// <summary>
        /// Follows the same mapping as getSupport, for the footnote on programmable technical
        /// support: "it", "de", and English for everything else.
        /// </summary>
        public static string getPostScriptum(string langCode)
        {
            string localizedText = PS_EN;
            switch (langCode)
            {
                case "it":
                    localizedText = PS_IT;
                    break;
                case "de":
                    localizedText = PS_DE;
                    break;
                case ENGLISH:
                    localizedText = PS_EN;
                    break;
            }
            return localizedText;
        }
    }
}
