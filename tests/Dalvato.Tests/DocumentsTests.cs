/*
 * These tests drive the app through a Stand to cover a product's documents, PDF and HTML-manual
 * viewing and downloading, scheme images, and the archive of downloaded files. Each test owns its
 * Stand in a using block and starts the app with FirstStart. It then acts on the screen by
 * tapping, picking and typing, and calls WaitFor on the text it expects before the next action.
 * OpenProduct walks the tree to PN1001's page and picks a card, and ToArchive goes to the archive
 * through the Services tab. Downloads builds a path in the host's downloads folder, which
 * assertions check on disk and in the local viewers' "web:" lines.
 */
using System.IO;
using System.IO.Compression;
using Xunit;

namespace Dalvato.Tests
{
    /// <summary>
    /// J9 product documents, J10 PDF download, J11 HTML manuals, J12 schemes, J13 the archive.
    /// </summary>
    public class DocumentsTests
    {

        /// <summary>
        /// Through the tree to PN1001's page, on the card picked (the header picker has no title).
        /// </summary>
        internal static void OpenProduct(Stand stand, string card)
        {
            // The rows are tapped in tree order, each waited for first because it appears only
            // once the previous tap has opened its level; the last row opens the product page.
            foreach (string row in new[] { "Products", "Pumps", "Circulators", "Wet-rotor circulators", "Circulator C25" })
            {
                stand.WaitFor(row);
                stand.Host.Screen.Tap(row);
            }
            // Waiting for the full option list means the page shows all four cards before one is
            // picked.
            stand.WaitFor("{Specifications | Documents | Digital Academy | Schemes}");
            stand.Host.Screen.Pick("", card);
        }

        /// <summary>
        /// Waiting for "Update Center" confirms the Services page is shown before its Archive entry
        /// is tapped.
        /// </summary>
        static void ToArchive(Stand stand)
        {
            stand.Host.Screen.Tap("Services");
            stand.WaitFor("Update Center");
            stand.Host.Screen.Tap("Archive");
        }

        /// <summary>
        /// The name may contain a subfolder, as Path.Combine(folder, file) does for unzipped
        /// manuals.
        /// </summary>
        static string Downloads(Stand stand, string name) => Path.Combine(stand.HostData, "downloads", name);

        [Fact]
        public void APublicDocumentOpens_ARestrictedOneAsksToLogInThenOpensInTheRowsLanguage()
        {
            using (var stand = new Stand())
            {
                var screen = stand.FirstStart();
                OpenProduct(stand, "Documents");
                // A restricted row carries a lock icon above its title; carriage returns are
                // removed so the "\n" expectation matches on any platform.
                Assert.Contains("(lock.png)\n    Service manual", stand.WaitFor("Service manual").Replace("\r", ""));
                screen.Tap("Datasheet");
                // The public datasheet opens from the server URL without a login, in EN, the row's
                // starting language.
                Assert.Contains("web: " + Stand.Url + "/files/PN1001_datasheet_EN.pdf", stand.WaitFor("== PDFPage"));
                screen.Tap("ico_back");
                stand.WaitFor("Service manual");

                // This switches the Service manual row to IT, so after the login the IT file
                // opens.
                screen.Pick("", "IT");
                screen.Tap("Service manual");
                stand.WaitFor("Log in to open this content");
                screen.Tap("[Log in]");
                stand.LogIn();
                Assert.Contains("web: " + Stand.Url + "/files/PN1001_service_IT.pdf", stand.WaitFor("== PDFPage"));
            }
        }

        [Fact]
        public void APdfDownloadsOnceIntoTheDataFolderAndTheArchive_EachLanguageToItsOwnFile()
        {
            using (var stand = new Stand())
            {
                var screen = stand.FirstStart();
                OpenProduct(stand, "Documents");
                stand.WaitFor("Datasheet");
                screen.Tap("Datasheet");
                stand.WaitFor("== PDFPage");

                // While the API is held, the first download stays pending; dismissing its dialog
                // and tapping again checks that the second tap starts no second download.
                stand.HoldApi(true);
                screen.Tap("ico_dwl_outline");
                stand.WaitFor("Downloading...");
                screen.Tap("OK");
                screen.Tap("ico_dwl_outline");
                stand.HoldApi(false);
                // After the release, the completed screen shows no leftover "Downloading..."
                // dialog.
                Assert.DoesNotContain("Downloading...", stand.WaitFor("Download complete"));
                Assert.True(File.Exists(Downloads(stand, "PN1001_datasheet_EN.pdf")));

                screen.Tap("OK");
                screen.Tap("ico_back");
                stand.WaitFor("Service manual");
                screen.Pick("", "IT"); // the last untitled row picker (Service manual), then the one still on EN
                screen.Pick("picker \"\": EN  {EN | IT}", "IT");
                // With the row on IT, the download is written to its own _IT file beside the EN
                // one instead of replacing it.
                screen.Tap("Datasheet");
                stand.WaitFor("== PDFPage");
                screen.Tap("ico_dwl_outline");
                stand.WaitFor("Download complete");
                Assert.True(File.Exists(Downloads(stand, "PN1001_datasheet_IT.pdf")));
                screen.Tap("OK");
                screen.Tap("OK");
                screen.Tap("ico_back");
                stand.WaitFor("Service manual");
                screen.Tap("ico_back");
                // "tabs:" marks the tab root, from which ToArchive can navigate.
                stand.WaitFor("tabs:");
                ToArchive(stand);
                // The newest entry, the IT datasheet, is listed first.
                Assert.Contains("(ico_eye.png)\n    Datasheet\n    IT", stand.WaitFor("(ico_trash.png)").Replace("\r", ""));
                // Each pass opens the last Datasheet entry and checks its local file, then deletes
                // that entry, so EN is handled first and IT second.
                foreach (string lang in new[] { "EN", "IT" })
                {
                    screen.Tap("Datasheet"); // the last entry, the EN one until it is deleted
                    Assert.Contains("web: " + Downloads(stand, "PN1001_datasheet_" + lang + ".pdf"), stand.WaitFor("== LocalPDF"));
                    screen.Tap("ico_back");
                    stand.WaitFor("(ico_trash.png)");
                    screen.Tap("ico_trash.png");
                    screen.Tap("OK");
                    // Settle lets the list redraw after a deletion before the next pass taps.
                    stand.Host.Ui.Settle();
                }
            }
        }

        /// <summary>
        /// The manual's zip also holds an entry that points out of its folder: it is not written.
        /// </summary>
        [Fact]
        public void ManualsFilterOpenAndDownloadUnzippedIntoTheArchive()
        {
            using (var stand = new Stand())
            {
                // The extra entry is added to the server's zip before the app starts. Relative to
                // the Install_guide_EN folder it would resolve to downloads/escaped.htm, which the
                // final file check looks for.
                using (var zip = ZipFile.Open(Path.Combine(stand.ApiData, "files", "Install_guide_EN.zip"), ZipArchiveMode.Update))
                {
                    using (var writer = new StreamWriter(zip.CreateEntry("../escaped.htm").Open())) writer.Write("<p>out</p>");
                }
                var screen = stand.FirstStart();
                screen.Tap("Services");
                stand.WaitFor("Update Center");
                screen.Tap("Manuals");
                string list = stand.WaitFor("Programming guide").Replace("\r", "");
                // Each manual row shows a date, a size, a folder icon and its own language picker
                // starting on EN.
                Assert.Contains("Installation guide\n    (ico_calendar.png)\n    2024-03-15\n    (ico_cartella.png)\n    0 MB\n    (ico_cou_on.png)\n    picker \"\": EN  {EN | IT}", list);

                screen.Tap("ico_filter");
                stand.WaitFor("Choose filters");
                screen.Pick("Family", "Controllers");
                screen.Pick("Language", "Italian");
                screen.Tap("Filter");
                // The filtered list is recognised by a row picker that offers only IT.
                string filtered = stand.WaitFor("{IT}");
                Assert.DoesNotContain("Installation guide", filtered);
                Assert.Contains("Programming guide", filtered);
                screen.Tap("ico_filter");
                // Reopening the filter shows the earlier choice still set, and Reset brings back
                // the full list.
                stand.WaitFor("picker \"Language\": Italian");
                screen.Tap("Reset");
                stand.WaitFor("Installation guide");

                screen.Tap("Installation guide");
                // Online, the manual opens as Default.htm inside the server folder named after the
                // zip.
                Assert.Contains("web: " + Stand.Url + "/files/Install_guide_EN/Default.htm", stand.WaitFor("== WebViewPage"));
                stand.HoldApi(true);
                screen.Tap("ico_dwl_outline");
                screen.Tap("ico_dwl_outline");
                stand.HoldApi(false);
                string done = stand.WaitFor("Download complete");
                Assert.DoesNotContain("Connection error", done);
                // A single "Downloading" proves that the second tap while held started nothing.
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(done, "Downloading"));
                // The zip is unpacked into a folder named after it.
                Assert.True(File.Exists(Downloads(stand, Path.Combine("Install_guide_EN", "Default.htm"))));
                Assert.False(File.Exists(Downloads(stand, "escaped.htm")));

                screen.Tap("OK");
                screen.Tap("OK");
                screen.Tap("ico_back");
                screen.Tap("Archive");
                stand.WaitFor("Install_guide_EN");
                screen.Tap("Install_guide_EN");
                // The archive lists the manual under its folder name and opens the local
                // Default.htm.
                Assert.Contains("web: " + Downloads(stand, Path.Combine("Install_guide_EN", "Default.htm")), stand.WaitFor("== LocalHtml"));
            }
        }

        [Fact]
        public void ASchemesPreviewOpensAndItsDownloadLandsInTheArchive()
        {
            using (var stand = new Stand())
            {
                var screen = stand.FirstStart();
                OpenProduct(stand, "Schemes");
                stand.WaitFor("(S-1001_thumb.png)");
                screen.Tap("S-1001_thumb.png");
                // The thumbnail opens a larger preview image in an image viewer.
                Assert.Contains("(S-1001_preview.png)", stand.WaitFor("== ImageViewPage"));
                screen.Tap("ico_dwl_outline");
                stand.WaitFor("Download complete");
                // The saved file is named S-1001_v1.png, not after the preview image.
                Assert.True(File.Exists(Downloads(stand, "S-1001_v1.png")));

                screen.Tap("OK");
                screen.Tap("OK");
                screen.Tap("ico_back");
                stand.WaitFor("(S-1001_thumb.png)");
                screen.Tap("ico_back");
                stand.WaitFor("tabs:");
                ToArchive(stand);
                // The archive entry shows the name without its extension, followed by its
                // language.
                Assert.Contains("S-1001_v1\n    EN", stand.WaitFor("(ico_trash.png)").Replace("\r", ""));
            }
        }

        [Fact]
        public void TheArchiveListsNewestFirst_OpensByKind_DeletesAfterAsking_ThenShowsItsEmptyText()
        {
            using (var stand = new Stand())
            {
                var screen = stand.FirstStart();
                ToArchive(stand);
                // The empty text is checked before anything is downloaded.
                stand.WaitFor("Your archive is empty");

                OpenProduct(stand, "Documents");
                stand.WaitFor("Datasheet");
                screen.Tap("Datasheet");
                stand.WaitFor("== PDFPage");
                screen.Tap("ico_dwl_outline");
                stand.WaitFor("Download complete");
                screen.Tap("OK");
                screen.Tap("OK");
                screen.Tap("ico_back");
                stand.WaitFor("Service manual");
                // The card picker is found by its current value and options, which switches to
                // Schemes without leaving the page.
                screen.Pick("picker \"\": Documents  {Specifications | Documents | Digital Academy | Schemes}", "Schemes");
                stand.WaitFor("(S-1001_thumb.png)");
                screen.Tap("S-1001_thumb.png");
                stand.WaitFor("== ImageViewPage");
                screen.Tap("ico_dwl_outline");
                stand.WaitFor("Download complete");
                screen.Tap("OK");
                screen.Tap("OK");
                screen.Tap("ico_back");
                stand.WaitFor("(S-1001_thumb.png)");
                screen.Tap("ico_back");
                stand.WaitFor("tabs:");
                ToArchive(stand);
                string archive = stand.WaitFor("Datasheet");
                // The scheme, downloaded second, is listed above the datasheet; the whole archive
                // text is the failure message.
                Assert.True(archive.IndexOf("S-1001_v1") < archive.IndexOf("Datasheet"), archive);

                screen.Tap("Datasheet");
                Assert.Contains("web: " + Downloads(stand, "PN1001_datasheet_EN.pdf"), stand.WaitFor("== LocalPDF"));
                screen.Tap("ico_back");
                stand.WaitFor("Datasheet");
                screen.Tap("S-1001_v1");
                // An archived image opens in a local image viewer that shows its file path.
                Assert.Contains("(" + Downloads(stand, "S-1001_v1.png") + ")", stand.WaitFor("== LocalImageView"));
                screen.Tap("ico_back");
                stand.WaitFor("Datasheet");

                // As the assertions show, this trash icon belongs to the datasheet's row, the last
                // in the list.
                screen.Tap("ico_trash.png");
                stand.WaitFor("Delete this file?");
                // Exit closes the question without deleting anything.
                screen.Tap("Exit");
                Assert.Contains("Datasheet", stand.WaitFor("S-1001_v1"));
                screen.Tap("ico_trash.png");
                screen.Tap("OK");
                Assert.DoesNotContain("Datasheet", stand.WaitFor("S-1001_v1"));
                screen.Tap("ico_trash.png");
                screen.Tap("OK");
                // Once both entries are deleted, the empty text returns.
                stand.WaitFor("Your archive is empty");
            }
        }
    }
}
