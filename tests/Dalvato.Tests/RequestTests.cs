/*
 * These tests call the static Request methods directly against the Stand's server, with no UI in
 * between. They check how refusals and an unreachable server reach the caller: as false in
 * callbacks together with the server's message, as thrown exceptions, or as local tables read back
 * through HomePage.dataAccess. A test that needs local data calls FirstStart first so that this
 * data exists.
 */
using System;
using System.Threading.Tasks;
using Dalvato.Page;
using Dalvato.Renderer;
using Dalvato.renrelor.web;
using Dalvato.request;
using Xunit;

namespace Dalvato.Tests
{
    /// <summary>
    /// The web client's error paths against the stand-in server.
    /// </summary>
    public class RequestTests
    {
        [Fact]
        public async Task RefusalsReachTheCallbackAsFalseWithTheServersMessage()
        {
            using (var stand = new Stand())
            {
                // A null start makes Assert.False fail unless the callback has run.
                bool? login = null;
                await Request.Login("jane@example.com", "wrong", null, ok => login = ok);
                Assert.False(login);

                (bool ok, string message) change = (true, null);
                await Request.ChangePassword("12", "wrong", "secret2", (ok, message) => change = (ok, message));
                Assert.Equal((false, "The current password is wrong"), change);
            }
        }

        [Fact]
        public async Task AnUnreachableServerMakesDataCallsThrowAndFeedbackAnswerFalse()
        {
            using (var stand = new Stand())
            {
                stand.StopApi();
                var country = new Country { Code = "GB", Language = "en" };
                // Data calls surface the failure as an exception, while feedback reports it as
                // false through its callback.
                await Assert.ThrowsAnyAsync<Exception>(() => Request.LabelPage(country, false));

                bool? sent = null;
                await Request.SendFeedback(country, "bug", "text", "a@b.it", new DeviceAndScreenInfo(), (ok, message) => sent = ok, false);
                Assert.False(sent);
            }
        }

        [Fact]
        public async Task AFailedTreeLevelFetchLeavesThatLevelEmptyRatherThanAnotherBranchsRows()
        {
            using (var stand = new Stand())
            {
                stand.FirstStart();
                var country = new Country { Code = "GB", Language = "en" };
                // The first fetch fills level 2 with L1-10's rows; the failed fetch for L1-20 must
                // empty it rather than leave those rows.
                await Request.GetTreeL2(country, "L1-10", false);
                Assert.NotEmpty(HomePage.dataAccess.GetTreeFromLevel(2));
                stand.StopApi();
                await Request.GetTreeL2(country, "L1-20", false);
                Assert.Empty(HomePage.dataAccess.GetTreeFromLevel(2));
            }
        }

        [Fact]
        public async Task RefreshingAPartNumbersAcademyKeepsTheRowsOfALongerPartNumber()
        {
            using (var stand = new Stand())
            {
                stand.FirstStart();
                // This row's Id ends in "_PN10011", a longer part number that starts with PN1001.
                // A refresh for PN1001 must keep it while adding rows ending in "_PN1001".
                HomePage.dataAccess.SaveDigitalAcademyPreviewLocalizeInfo(new DigitalAcademyPreviewLocalizeInfo { Id = "9_PN10011", Fk_container_id = "9", Lang = "EN", Title = "Other", Slug = "other", Active = "1" });
                await Request.GetDigitalAcademyListForPn(new Country { Code = "GB", Language = "en" }, "PN1001", false);
                Assert.Contains(HomePage.dataAccess.GetDigitalAcademyPreviewLocalizeInfo(), info => info.Id == "9_PN10011");
                Assert.Contains(HomePage.dataAccess.GetDigitalAcademyPreviewLocalizeInfo(), info => info.Id.EndsWith("_PN1001"));
            }
        }
    }
}
