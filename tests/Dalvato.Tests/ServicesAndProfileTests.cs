/*
 * These tests drive the service and profile screens through a Stand: Digital Academy, QR codes,
 * the Update Center, support, country and language, feedback, and push tokens, including behaviour
 * while the server is stopped. Settled lets the UI finish before the screen is read when there is
 * no text to wait for, such as when a row must be absent. EditUpdateCenter has to run before
 * FirstStart so that the app's first request already gets the edited data. What the app sent is
 * checked by reading the server's JSON-lines files under ApiData, and what it handed to the system
 * through Host.OpenedUris.
 */
using System.IO;
using System.Linq;
using DalvatoHost;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dalvato.Tests
{
    /// <summary>
    /// J14 Digital Academy, J15 QR codes, J16-J18 Update Center, J19 support, J30 country and
    /// language, J31 feedback, A1 push token.
    /// </summary>
    public class ServicesAndProfileTests
    {

        /// <summary>
        /// Used where the check is an absence or a return to an earlier state, which a single
        /// WaitFor string cannot confirm.
        /// </summary>
        static string Settled(Stand stand)
        {
            stand.Host.Ui.Settle();
            return stand.Host.Screen.Read();
        }


        /// <summary>The stand-in's Update Center data changed before the app first asks for it.</summary>
        static void EditUpdateCenter(Stand stand, System.Action<JObject> edit)
        {
            // The server is stopped while its file is rewritten and started again afterwards, so
            // it serves the edited data.
            stand.StopApi();
            string path = Path.Combine(stand.ApiData, "updatecenter.json");
            var uc = JObject.Parse(File.ReadAllText(path));
            edit(uc);
            File.WriteAllText(path, uc.ToString());
            stand.StartApi();
        }

        [Fact]
        public void DigitalAcademyFiltersThenOpensAVideoAPublicPdfAndAfterLoginARestrictedPdf()
        {
            using (var stand = new Stand())
            {
                var screen = stand.FirstStart();
                screen.Tap("Digital Academy");
                stand.WaitFor("Wiring the C25");
                screen.Tap("ico_filter");
                stand.WaitFor("DAFilterPopup");
                // Filtering by the Designer role leaves the intro video and hides the wiring PDF;
                // Reset brings that row back.
                screen.Pick("Role", "Designer");
                screen.Tap("Filter");
                string shown = Settled(stand);
                Assert.Contains("Getting started with the C25", shown);
                Assert.DoesNotContain("Wiring the C25", shown);
                screen.Tap("ico_filter");
                stand.WaitFor("DAFilterPopup");
                screen.Tap("Reset");
                Assert.Contains("Wiring the C25", Settled(stand));

                screen.Tap("Getting started with the C25");
                // A video opens in the player from the server URL.
                Assert.Contains("web: " + Stand.Url + "/files/da_intro_EN.mp4", stand.WaitFor("== VideoPlayerPage"));
                screen.Back();
                stand.WaitFor("== Digital Academy");
                screen.Tap("Quick guide to the C25");
                // A public PDF opens in a view-only PDF page without a login.
                Assert.Contains("web: " + Stand.Url + "/files/PN1001_datasheet_EN.pdf", stand.WaitFor("== PDFPageShowOnly"));
                screen.Back();
                stand.WaitFor("== Digital Academy");
                screen.Tap("Wiring the C25");
                // A restricted item asks for a login and then opens directly.
                stand.WaitFor("Log in to open this content");
                screen.Tap("[Log in]");
                stand.LogIn();
                Assert.Contains("web: " + Stand.Url + "/files/da_wiring_EN.pdf", stand.WaitFor("== PDFPageShowOnly"));
            }
        }

        [Fact]
        public void QrCodesOpenNothingAManualAChoiceOfManualsAProductAndAPdfAfterWhichTheNextCodeIsRead()
        {
            using (var stand = new Stand())
            {
                var screen = stand.FirstStart();
                screen.Tap("Services");
                screen.Tap("QR code");
                stand.WaitFor("camera: scanning");
                // An unknown code shows an error alert, which must be dismissed before the next
                // scan.
                screen.Scan("DV-UNKNOWN");
                stand.WaitFor("!! alert: Error | Resource not available");
                screen.Tap("OK");

                // A manual in one language opens directly, while one in two languages first asks
                // for the language.
                screen.Scan("DV-HTM-2052");
                stand.WaitFor("web: " + Stand.Url + "/files/Install_guide_EN/Default.htm");
                screen.Back();
                stand.WaitFor("camera: scanning");
                screen.Scan("DV-HTM-2060");
                stand.WaitFor("choose: Choose the file language  [EN] [IT]");
                screen.Tap("IT");
                stand.WaitFor("web: " + Stand.Url + "/files/Programming_guide_IT/Default.htm");
                screen.Back();
                stand.WaitFor("camera: scanning");
                screen.Scan("DV-PRD-2001");
                stand.WaitFor("(PN2001.png)");
                screen.Back();
                stand.WaitFor("camera: scanning");
                // A PDF code is handed to the system instead of opening a page; OpenedUris holds
                // exactly that one URL.
                screen.Scan("DV-PDF-1001");
                stand.Host.Ui.Settle();
                Assert.Equal(Stand.Url + "/files/PN1001_datasheet_EN.pdf", stand.Host.OpenedUris.Single());
                // After the hand-off, scanning goes on and the next code still opens its product.
                screen.Scan("DV-PRD-2001");
                stand.WaitFor("(PN2001.png)");
            }
        }

        [Fact]
        public void UpdateCenterListsItsFiveSectionsAndTheEmptyTextOfAnEmptyOne()
        {
            using (var stand = new Stand())
            {
                // Emptying the ihub list makes the Innovation Hub section show its empty text.
                EditUpdateCenter(stand, uc => uc["ihub"] = new JArray());
                var screen = stand.FirstStart();
                screen.Tap("Services");
                screen.Tap("Update Center");
                string shown = stand.WaitFor("Circulator C25");
                string[] order = { "Documents", "Datasheet", "Software", "C25 configurator", "Dalvato Digital Academy",
                    "Getting started with the C25", "Dalvato Innovation Hub", "No news from the Innovation Hub", "Products", "Circulator C25" };
                // Only lines equal to an expected string are kept, in screen order, so the
                // comparison checks both the sections and their order; any repeated line would
                // break it.
                Assert.Equal(order, shown.Split('\n').Select(l => l.Trim()).Where(order.Contains));
            }
        }

        [Fact]
        public void UpdateCenterRowsOpenDocumentsAfterLoginWhenRestrictedProductsAcademyAndShowReleases()
        {
            using (var stand = new Stand())
            {
                // The extra document entry adds a row to the Documents section; the Service manual
                // row used later needs a login.
                EditUpdateCenter(stand, uc => ((JArray)uc["docs"]).Add(new JObject { ["documentID"] = "D-1001-2" }));
                var screen = stand.FirstStart();
                screen.Tap("Services");
                screen.Tap("Update Center");
                // The software row first shows the date and size of release 1.0, and picking 1.1
                // updates both.
                Assert.Contains("    2023-11-02\n    (ico_cartella.png)\n    1 MB", stand.WaitFor("C25 configurator"));
                screen.Pick("1.0", "1.1");
                Assert.Contains("    2024-04-10\n    (ico_cartella.png)\n    1.5 MB", Settled(stand));

                screen.Tap("Datasheet");
                stand.WaitFor("web: " + Stand.Url + "/files/PN1001_datasheet_EN.pdf");
                screen.Back();
                stand.WaitFor("Service manual");
                screen.Tap("Service manual");
                stand.LogIn();
                stand.WaitFor("web: " + Stand.Url + "/files/PN1001_service_EN.pdf");
                screen.Back();
                stand.WaitFor("Circulator C25");
                // A product row opens the product page, and Back returns to the Update Center.
                screen.Tap("Circulator C25");
                stand.WaitFor("Supply voltage");
                screen.Back();
                stand.WaitFor("Getting started with the C25");
                screen.Tap("Getting started with the C25");
                stand.WaitFor("web: " + Stand.Url + "/files/da_intro_EN.mp4");
            }
        }

        [Fact]
        public void UpdateCenterPreferencesAskForALoginThenShowTheServersPageWithNoPushTokenYet()
        {
            using (var stand = new Stand())
            {
                var screen = stand.FirstStart();
                screen.Tap("Services");
                screen.Tap("Update Center");
                // The preferences need a login, after which the server's page shows the
                // notification address.
                screen.Tap("ico_uc_prefs");
                stand.WaitFor("Log in to open this content");
                screen.Tap("[Log in]");
                stand.LogIn();
                stand.WaitFor("Notifications sent to jane@example.com");
                screen.Back();
                stand.WaitFor("ico_uc_prefs");
                screen.Tap("ico_uc_prefs");
                // The second visit has no login prompt because the session is kept.
                Assert.DoesNotContain("Log in to open this content", stand.WaitFor("Update Center preferences"));
            }
        }

        [Fact]
        public void SupportShowsTheTechnicalAndSalesTextsAndHandsLinksToTheSystem()
        {
            using (var stand = new Stand())
            {
                var screen = stand.FirstStart();
                screen.Tap("Support");
                stand.WaitFor("Technical support for United Kingdom: call +44 20 7946 0001");
                screen.Tap("support.uk@example.com");
                screen.Tap("+44 20 7946 0001");
                screen.Tap("SALES");
                stand.WaitFor("Sales office for United Kingdom");
                screen.Tap("sales.uk@example.com");
                // The email links and the phone number are handed to the system as mailto and tel
                // URIs, in tap order.
                Assert.Equal(new[] { "mailto:support.uk@example.com", "tel:+44 20 7946 0001", "mailto:sales.uk@example.com" }, stand.Host.OpenedUris);
            }
        }

        [Fact]
        public void CountrySavesOnlyAfterAChangeOfBothPickedAndItalianRelabelsTabsAndContent()
        {
            using (var stand = new Stand())
            {
                var screen = stand.FirstStart();
                screen.Tap("Profile");
                screen.Tap("Country");
                stand.WaitFor("[Go]");
                // Go with nothing changed leaves the page open.
                screen.Tap("[Go]");
                Assert.Contains("[Go]", Settled(stand));
                screen.Pick("Select", "Italiano"); // the culture has no region (Stand): no country is chosen yet
                screen.Tap("[Go]");
                // Changing the language alone still does not save.
                Assert.Contains("[Go]", Settled(stand));
                screen.Pick("Select", "Italy");
                screen.Tap("[Go]");
                // Saving reloads the app in Italian, so the wait is longer; the labels and the
                // selected Profilo tab confirm the change.
                stand.WaitFor("tabs: Prodotti | Servizi | Digital Academy | Assistenza | *Profilo*", 60000);
                screen.Tap("Digital Academy");
                stand.WaitFor("Primi passi con il C25");
                screen.Tap("Assistenza");
                stand.WaitFor("Assistenza tecnica per Italia");

                // The sign-in tab built anew for Italian is the one whose login relabels the tab.
                screen.Tap("Profilo");
                screen.Tap("Accedi");
                stand.WaitFor("[Accedi]");
                // The form is filled in by hand because its labels are now Italian.
                screen.Type("E-mail", "jane@example.com");
                screen.Type("Password", "secret1");
                screen.Tap("[Accedi]");
                stand.WaitFor("Jane Doe");
                // After login, the profile tab shows its active icon.
                stand.WaitFor("(ico_prf_on.png)" + System.Environment.NewLine + "  Profilo");
            }
        }

        [Fact]
        public void FeedbackSendsABugAndAnImprovementWithTheDeviceAndClearsTheText()
        {
            using (var stand = new Stand())
            {
                var screen = stand.FirstStart();
                screen.Tap("Profile");
                screen.Tap("Feedback");
                // Each pass picks the type, fills the form and sends it, then dismisses the
                // thank-you alert.
                foreach (string type in new[] { "Bug", "Improvement" })
                {
                    stand.WaitFor("[Send]");
                    screen.Pick("Choose the type", type);
                    screen.Type("E-mail", "jane@example.com");
                    screen.Type("editor", type + " text");
                    screen.Tap("[Send]");
                    // On success the editor is already empty while the alert shows.
                    Assert.Contains("editor \"\": \n", stand.WaitFor("!! alert: Feedback | Thank you for your feedback"));
                    screen.Tap("OK");
                }
                // The records are read in the order they were sent, and every record carries the
                // same screen size and platform.
                var sent = File.ReadAllLines(Path.Combine(stand.ApiData, "feedback.jsonl")).Select(JObject.Parse).ToList();
                Assert.Equal(new[] { "bug", "improvement" }, sent.Select(f => (string)f["feedback_type"]));
                Assert.Equal(new[] { "Bug text", "Improvement text" }, sent.Select(f => (string)f["message"]));
                Assert.All(sent, f => Assert.Equal(("360", "640", "Android"), ((string)f["screenWidth"], (string)f["screenHeight"], (string)f["platform"])));
            }
        }

        [Fact]
        public void ANewPushTokenIsSentWithThePreviousOneAndStored()
        {
            using (var stand = new Stand())
            {
                var screen = stand.FirstStart();
                screen.NewToken("tok-1");
                screen.NewToken("tok-2");
                string tokens = Path.Combine(stand.ApiData, "tokens.jsonl");
                // Waits up to ten seconds for both token records to be written.
                System.Threading.SpinWait.SpinUntil(() => File.Exists(tokens) && File.ReadAllLines(tokens).Length >= 2, 10000);
                stand.Host.Dispose();
                // Apps of earlier tests in this process are still subscribed and send again.
                var sent = File.ReadAllLines(tokens).Select(JObject.Parse).Select(t => ((string)t["token"], (string)t["oldToken"])).ToList();
                // The first token goes out with no previous token, and the second carries the
                // first.
                Assert.Contains(("tok-1", (string)null), sent);
                Assert.Contains(("tok-2", "tok-1"), sent);
                // The host's properties keep the latest token.
                Assert.Equal("tok-2", (string)JObject.Parse(File.ReadAllText(Path.Combine(stand.HostData, "properties.json")))["token"]);
            }
        }

        [Fact]
        public void ACancelledLanguageChoiceKeepsScanningAndWithoutTheServerQrAndFeedbackShowAConnectionErrorAfterWhichTheNextCodeIsRead()
        {
            using (var stand = new Stand())
            {
                var screen = stand.FirstStart();
                screen.Tap("Services");
                screen.Tap("QR code");
                stand.WaitFor("camera: scanning");
                screen.Scan("DV-HTM-2060");
                stand.WaitFor("choose: Choose the file language");
                // Exit cancels the language choice and returns to scanning.
                screen.Tap("Exit");
                Assert.Contains("camera: scanning", Settled(stand));
                stand.StopApi();
                screen.Scan("DV-HTM-2052");
                // With the server stopped, a scan ends in the connection alert; once the server is
                // restarted, the next code opens normally.
                stand.WaitFor("!! alert: Connection error | Check your connection and retry.");
                screen.Tap("Ok");
                stand.StartApi();
                screen.Scan("DV-PRD-2001");
                stand.WaitFor("(PN2001.png)");
                screen.Back();
                stand.StopApi();

                screen.Tap("Profile");
                screen.Tap("Feedback");
                stand.WaitFor("[Send]");
                screen.Type("editor", "kept");
                screen.Tap("[Send]");
                // A failed send keeps the typed text, whereas a successful send clears it.
                Assert.Contains("editor \"\": kept", stand.WaitFor("!! alert: Feedback | Connection error"));
            }
        }
    }
}
