using System.Linq;
using Dalvato.Page;
using Xunit;

namespace Dalvato.Tests
{
    /// <summary>
    /// J1 start-up and content sync, J2 first-run tour, J3 the tab bar.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void FirstStartSyncsTheStoreShowsTheTourThenTheTabs_SecondStartGoesToTheTabs()
        {
            using (var stand = new Stand())
            {
                stand.Start();
                stand.WaitFor("[Skip]");
                var data = HomePage.dataAccess;
                Assert.Equal(3, data.GetAllCountries().Count());
                Assert.Equal(new[] { "L1-10", "L1-20" }, data.GetTreeFromLevel(1).Select(t => t.Id).OrderBy(i => i));
                Assert.Equal("Products", data.GetMenuLabelFromLanguage("en").Single().PrdText);
                Assert.NotEmpty(data.GetRoles());
                Assert.Equal(3, data.GetAllProducts().Count());
                Assert.Equal(3, data.GetDigitalAcademyPreview().Count());
                Assert.Equal(4, data.GetAllManualHtml().Count());
                Assert.Equal(2, data.getFilterByType("htlm_manual_family").Count());
                Assert.Single(data.GetAllUCDocuments());
                Assert.Equal(2, data.GetAllSoftwareReleases("SW-01").Count());

                stand.Host.Screen.Tap("Skip");
                Assert.Contains("tabs: *Products* | Services | Digital Academy | Support | Profile", stand.WaitFor("tabs:"));

                // Start disposes the running host and starts it again on the same HostData folder,
                // so the tour must not return.
                stand.Start();
                Assert.Contains("tabs: *Products* | Services | Digital Academy | Support | Profile", stand.WaitFor("tabs:"));
            }
        }
    }
}
