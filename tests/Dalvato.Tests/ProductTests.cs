/*
 * These tests drive the product side of the app through a Stand: the home carousel, the Products
 * tabs, the product tree, part-number search with suggestions, the product page's cards, and the
 * server-side record of product views. Expectations are joined with Environment.NewLine because
 * the screen text here is compared without removing carriage returns; two or four spaces of
 * indentation mark nesting in that text. Level, SearchTab and ShowProduct wrap navigation steps
 * that several tests repeat. LogLine polls the server's JSON-lines log, since the view is logged
 * some time after the page shows.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using DalvatoHost;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dalvato.Tests
{
    /// <summary>
    /// J4 home carousel and product tabs, J5 the product tree, J6 part-number search, J7 the
    /// product page, J32 content logging.
    /// </summary>
    public class ProductTests
    {
        static readonly string NL = Environment.NewLine;


        /// <summary>
        /// The product tabs' header below level 1: the back button, then the title.
        /// </summary>
        static string Title(string title) => "(ico_back)" + NL + "  " + title + NL + "  APPLICATIONS";

        /// <summary>
        /// A tree level once it has settled: its title, and a row only it shows.
        /// </summary>
        static string Level(Stand stand, string title, string row)
        {
            // Settle first, then a row unique to the new level, so that the title is read from
            // that level and not from the one being left.
            stand.Host.Ui.Settle();
            stand.WaitFor(row);
            return stand.WaitFor(Title(title));
        }

        static Screen SearchTab(Stand stand)
        {
            // SearchTab starts the app itself, so its callers must not call FirstStart again.
            Screen screen = stand.FirstStart();
            screen.Tap("Products");
            stand.WaitFor("PART NUMBER");
            screen.Tap("PART NUMBER");
            stand.WaitFor("entry \"Enter a part number\"");
            return screen;
        }

        static string ShowProduct(Stand stand, string typed, string suggestion, string shows)
        {
            // The returned screen is the one on which `shows` has appeared.
            stand.Host.Screen.Type("Enter a part number", typed);
            stand.WaitFor(suggestion);
            stand.Host.Screen.Tap(suggestion);
            return stand.WaitFor(shows);
        }

        static JObject LogLine(Stand stand, string element)
        {
            string file = Path.Combine(stand.ApiData, "log.jsonl");
            // Polls up to 100 times at 100 ms, about ten seconds; the sleep in the increment runs
            // only after a failed check.
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
            {
                // The file may not exist before the first view is logged. Every read parses the
                // whole file and keeps the last line for the element.
                JObject line = File.Exists(file) ? File.ReadAllLines(file).Select(JObject.Parse).LastOrDefault(l => (string)l["element"] == element) : null;
                if (line != null) return line;
            }
            throw new Xunit.Sdk.XunitException("the stand-in logged no view of " + element);
        }

        [Fact]
        public void TheHomeCarouselShowsItsSlides_TappingProductsAgainShowsTheProductTabs()
        {
            using (var stand = new Stand())
            {
                Screen screen = stand.FirstStart();
                // Waiting for the second slide ensures both slides are in the screen text that is
                // checked.
                string home = stand.WaitFor("(carousel_en_2.png)");
                Assert.Contains("== HomePageCaroussel" + NL, home);
                Assert.Contains("(carousel_en_1.png)", home);

                screen.Tap("Products");
                string tabs = stand.WaitFor("APPLICATIONS");
                // Tapping Products replaces the carousel with the tabs header and the level-1 rows
                // with their icons.
                Assert.Contains("== Products" + NL + "  Products" + NL + "  APPLICATIONS" + NL + "  PART NUMBER", tabs);
                Assert.Contains("(tree_pumps.png)" + NL + "    Pumps", tabs);
                Assert.Contains("(tree_valves.png)" + NL + "    Valves", tabs);
                Assert.DoesNotContain("carousel_en_1.png", tabs);
            }
        }

        [Fact]
        public void TheTreeGoesFromLevelOneToFour_AJumpSkipsLevelTwo_BackClimbsWithTheTitles()
        {
            using (var stand = new Stand())
            {
                Screen screen = stand.FirstStart();
                screen.Tap("Products");
                stand.WaitFor("Pumps");
                screen.Tap("Pumps");
                Level(stand, "Pumps", "Circulators");
                screen.Tap("Circulators");
                // "Booster pumps" appears only on the Circulators level, so it marks that level as
                // shown.
                Level(stand, "Circulators", "Booster pumps");
                screen.Tap("Wet-rotor circulators");
                // At level 4, the product row pairs its image with its name.
                Assert.Contains("(PN1001.png)" + NL + "    Circulator C25", Level(stand, "Wet-rotor circulators", "Circulator C25"));
                screen.Tap("ico_back");
                Level(stand, "Circulators", "Booster pumps");
                screen.Tap("ico_back");
                // The circulators icon, not the title, marks the Pumps level, because the row text
                // "Circulators" would also match the next level's title.
                Level(stand, "Pumps", "(tree_circulators.png)");
                screen.Tap("ico_back");
                // Three backs return to level 1, whose header has no back button.
                stand.WaitFor("== Products" + NL + "  Products" + NL + "  APPLICATIONS");

                // Under Valves the product is reached in two taps, against three under Pumps.
                screen.Tap("Valves");
                Level(stand, "Valves", "Zone valves");
                screen.Tap("Zone valves");
                Level(stand, "Zone valves", "Zone valve Z3");
                screen.Tap("Zone valve Z3");
                string product = stand.WaitFor("(PN2001.png)");
                Assert.Contains("== Testing title" + NL + "  (ico_back)" + NL + "  Zone valve Z3", product);
                // A product with only specifications gets a picker with that single card.
                Assert.Contains("picker \"\": Specifications  {Specifications}", product);

                // Back from the product page to level 4, then up: each level keeps its own title.
                screen.Tap("ico_back");
                Level(stand, "Zone valves", "Zone valve Z3");
                screen.Tap("ico_back");
                Level(stand, "Valves", "Zone valves");
                screen.Tap("ico_back");
                // Level 1 is shown again with the Pumps row still listed.
                Assert.Contains("Pumps", stand.WaitFor("== Products" + NL + "  Products" + NL + "  APPLICATIONS"));
            }
        }

        [Fact]
        public void TypingFiltersTheSuggestions_PickingOneShowsTheProduct_TextMatchingNothingShowsNone()
        {
            using (var stand = new Stand())
            {
                Screen screen = SearchTab(stand);
                // "pn" lists all three part numbers, so case does not matter in the match.
                screen.Type("Enter a part number", "pn");
                string all = stand.WaitFor("Zone valve Z3 (PN2001)");
                Assert.Contains("Circulator C25 (PN1001)", all);
                Assert.Contains("Booster pump B40 (PN1002)", all);

                // Typing replaces the text, and the list narrows to the suggestion that matches
                // "c25".
                screen.Type("Enter a part number", "c25");
                string one = screen.Read();
                Assert.Contains("Circulator C25 (PN1001)", one);
                Assert.DoesNotContain("(PN1002)", one);

                screen.Tap("Circulator C25 (PN1001)");
                string product = stand.WaitFor("Supply voltage");
                // The chosen product opens inside the search tab under its own title.
                Assert.Contains("  Circulator C25" + NL + "  APPLICATIONS", product);

                screen.Type("Enter a part number", "zzz");
                // Nothing positive is expected, so the test settles and reads instead of waiting
                // for text.
                stand.Host.Ui.Settle();
                string none = screen.Read();
                Assert.Contains("entry \"Enter a part number\": zzz", none);
                Assert.DoesNotContain("(PN", none);
                Assert.DoesNotContain("Supply voltage", none);
            }
        }

        [Fact]
        public void PickingASuggestionWithTheServerDownShowsTheConnectionErrorAndNoProduct()
        {
            using (var stand = new Stand())
            {
                Screen screen = SearchTab(stand);
                // The server is stopped after the search tab opens; the suggestion can still be
                // tapped, and the product fetch then ends in the alert.
                stand.StopApi();
                screen.Type("Enter a part number", "C25");
                screen.Tap("Circulator C25 (PN1001)");
                string offline = stand.WaitFor("!! alert: Connection error");
                Assert.DoesNotContain("(PN1001.png)", offline);
                Assert.DoesNotContain("Supply voltage", offline);
            }
        }

        [Fact]
        public void TheProductPageShowsSpecificationsWithBadgesDocumentsAcademyAndSchemes_ThePickerOffersOnlyWhatTheProductHas()
        {
            using (var stand = new Stand())
            {
                Screen screen = SearchTab(stand);
                string specs = ShowProduct(stand, "C25", "Circulator C25 (PN1001)", "Supply voltage");
                Assert.Contains("  Circulator C25" + NL + "  APPLICATIONS", specs);
                // PN1001 has all four cards, and a "new" badge follows its picker.
                Assert.Contains("(PN1001.png)" + NL + "    picker \"\": Specifications  {Specifications | Documents | Digital Academy | Schemes}" + NL + "    (badge_new.png)", specs);
                Assert.Contains("Supply voltage" + NL + "    230 V", specs);

                // The picker is found by part of its option list.
                screen.Pick("Specifications | Documents", "Documents");
                string docs = screen.Read();
                Assert.Contains("Datasheet", docs);
                Assert.Contains("Service manual", docs);
                // The badge belongs only to the Specifications card.
                Assert.DoesNotContain("badge_new.png", docs);

                screen.Pick("Specifications | Documents", "Digital Academy");
                string academy = screen.Read();
                Assert.Contains("Getting started with the C25", academy);
                Assert.Contains("Wiring the C25", academy);

                screen.Pick("Specifications | Documents", "Schemes");
                Assert.Contains("(S-1001_thumb.png)", screen.Read());

                screen.Pick("Specifications | Documents", "Specifications");
                // Back on Specifications, the badge sits above a "-" line and then the
                // specification rows.
                Assert.Contains("(badge_new.png)" + NL + "    -" + NL + "    Supply voltage", screen.Read());

                string other = ShowProduct(stand, "B40", "Booster pump B40 (PN1002)", "(PN1002.png)");
                // PN1002 gets only the cards for which it has content, and no badge.
                Assert.Contains("picker \"\": Specifications  {Specifications | Digital Academy}", other);
                Assert.DoesNotContain("badge_new.png", other);
            }
        }

        [Fact]
        public void ViewingAProductLogsItsPartNumberCountryAndUser()
        {
            using (var stand = new Stand())
            {
                Screen screen = SearchTab(stand);
                ShowProduct(stand, "C25", "Circulator C25 (PN1001)", "Supply voltage");
                JObject anonymous = LogLine(stand, "PN1001");
                // An anonymous view is logged with an empty user id, along with the country and
                // language.
                Assert.Equal(("partnumber", "", "GB", "en"), ((string)anonymous["element_type"], (string)anonymous["user_id"], (string)anonymous["country"], (string)anonymous["lang"]));

                screen.Tap("Profile");
                screen.Tap("Log in");
                stand.LogIn();
                stand.WaitFor("Jane Doe");
                screen.Tap("Products");
                stand.WaitFor("entry \"Enter a part number\"");
                ShowProduct(stand, "B40", "Booster pump B40 (PN1002)", "(PN1002.png)");
                JObject user = LogLine(stand, "PN1002");
                // After login, the same kind of record carries the user's id.
                Assert.Equal(("partnumber", "12", "GB"), ((string)user["element_type"], (string)user["user_id"], (string)user["country"]));
            }
        }
    }
}
