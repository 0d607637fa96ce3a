/*
 * Drives the app's account screens end to end through a Stand, with each test disposing of its own
 * stand through a using block. The test types and taps on the Screen, then waits with Seen until
 * the flattened screen text holds the expected lines. OpenLogin brings a first start to the login
 * section, LogIn builds on it to reach a loaded profile, and both leave the Screen for the test to
 * keep using. Some tests also read the accounts.json file in the stand's API data folder to check
 * what the server kept, rather than only what the app shows.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using DalvatoHost;
using Xunit;

namespace Dalvato.Tests
{
    /// <summary>
    /// J20-J29: login, password recovery, registration and its checks, the privacy page, the
    /// profile with its roles, role request, e-mail and password change, logout and "delete account".
    /// </summary>
    public class AccountTests
    {
        /// <summary>
        /// First start, tour skipped, the Profile tab's login section open.
        /// </summary>
        static Screen OpenLogin(Stand stand)
        {
            Screen screen = stand.FirstStart();
            screen.Tap("Profile");
            screen.Tap("Log in");
            // Returning only once this link is shown means callers never type into a login section
            // that is not rendered yet.
            stand.WaitFor("Forgot your password?");
            return screen;
        }

        static Screen LogIn(Stand stand, string password = "secret1")
        {
            Screen screen = OpenLogin(stand);
            stand.LogIn(password);
            // The Designer role with its request button is the last part of the profile the tests
            // wait for, so reaching it means the login went through and the roles were fetched.
            Seen(stand, "Designer\n[Request a role]");
            // A login builds the profile twice, so a second role fetch may still be running.
            stand.Host.Ui.Settle(1000, 30000);
            return screen;
        }

        /// <summary>
        /// Polls the screen, its lines trimmed, until it holds the text; returns it.
        /// </summary>
        static string Seen(Stand stand, string text)
        {
            // The 20-second deadline is checked only after a miss, so text already on screen
            // returns at once, and a failure reports the last screen that was read.
            var end = DateTime.UtcNow.AddSeconds(20);
            string flat;
            // Each line is trimmed before the lines are joined again, so expected texts need no
            // indentation: "  Designer\n    [Request a role]" becomes "Designer\n[Request a
            // role]".
            while (!(flat = string.Join("\n", stand.Host.Screen.Read().Split('\n').Select(l => l.Trim()))).Contains(text))
            {
                if (DateTime.UtcNow > end) Assert.Fail("the screen never showed \"" + text + "\":\n" + flat);
                // Polls every 100 ms, about 200 reads before the deadline.
                Thread.Sleep(100);
            }
            return flat;
        }

        static string Accounts(Stand stand) => File.ReadAllText(Path.Combine(stand.ApiData, "accounts.json"));

        [Fact]
        public void Login_WrongPasswordMarksBothFields_RightOneShowsTheProfileWithRolesAndNamesTheTab()
        {
            using (var stand = new Stand())
            {
                Screen screen = OpenLogin(stand);
                screen.Type("E-mail", "jane@example.com");
                screen.Type("Password", "wrong1");
                screen.Tap("[Log in]");
                // One string checks that the error sits under both entries and that the password
                // is shown as four asterisks.
                Seen(stand, "entry \"E-mail\": jane@example.com\nWrong e-mail or password\nentry \"Password\": ****\nWrong e-mail or password");

                screen.Type("Password", "secret1");
                screen.Tap("[Log in]");
                // Seen returns the whole screen at the moment of the match, so the assertions
                // below all check that same screen.
                string shown = Seen(stand, "Designer\n[Request a role]");
                Assert.Contains("*Jane Doe*", shown);
                Assert.Contains("Jane Doe\nE-mail\njane@example.com", shown);
                Assert.Contains("Company\nACME Heating", shown);
                Assert.Contains("Roles\nInstaller\n(check.png)\nDesigner", shown);
                Assert.DoesNotContain("Wrong e-mail or password", shown);
            }
        }

        [Fact]
        public void RecoverPassword_ShowsTheErrorForAnUnknownEmailAndTheSuccessForAKnownOne()
        {
            using (var stand = new Stand())
            {
                Screen screen = OpenLogin(stand);
                screen.Tap("Forgot your password?");
                screen.Type("E-mail", "nobody@example.com");
                screen.Tap("Send");
                Seen(stand, "alert: Recover password | E-mail not found");
                // The alert is dismissed first so that the second attempt starts again from the
                // link.
                screen.Tap("Ok");

                screen.Tap("Forgot your password?");
                screen.Type("E-mail", "jane@example.com");
                screen.Tap("Send");
                Seen(stand, "alert: Recover password | Check your inbox");
            }
        }

        [Fact]
        public void Register_ChecksEachFieldInTurnThenThatThePolicyWasOpened()
        {
            using (var stand = new Stand())
            {
                Screen screen = OpenLogin(stand);
                screen.Tap("Create an account");
                stand.WaitFor("[Sign up]");
                screen.Tap("[Sign up]");
                // On an empty form only the first name's error is awaited; the later steps fill
                // every field and check that no "Required field" is left.
                Seen(stand, "entry \"First name\":\nFirst name Required field");

                screen.Type("First name", "Ann");
                screen.Type("Last name", "Smith");
                screen.Type("E-mail", "ann@example");
                screen.Type("Company", "Smith Ltd");
                screen.Type("Password", "abc");
                screen.Tap("[Sign up]");
                // With every field filled, the e-mail format is the error expected next, ahead of
                // the password length that is also too short here.
                string shown = Seen(stand, "entry \"E-mail\": ann@example\nWrong email format.");
                Assert.DoesNotContain("Required field", shown);

                screen.Type("E-mail", "ann@example.com");
                screen.Tap("[Sign up]");
                Seen(stand, "entry \"Password\": ****\nAt least 6 characters");

                screen.Type("Password", "secret9");
                screen.Type("Confirm password", "secret8");
                screen.Tap("[Sign up]");
                // The mismatch message is expected twice: once above the confirmation entry and
                // once below it.
                Seen(stand, "The passwords do not match\nentry \"Confirm password\": ****\nThe passwords do not match");

                screen.Type("Confirm password", "secret9");
                screen.Tap("[Sign up]");
                // Once every field passes, the policy alert is what stops the sign-up.
                Assert.DoesNotContain("The passwords do not match", Seen(stand, "alert: Privacy policy | I have read the"));
            }
        }

        [Fact]
        public void Register_PrivacyPageMarksThePolicyRead_TheBoxMustBeTicked_ATakenEmailIsRefused_ANewOneIsAcceptedWithItsUserTypeWaiting()
        {
            using (var stand = new Stand())
            {
                Screen screen = OpenLogin(stand);
                screen.Tap("Create an account");
                stand.WaitFor("[Sign up]");
                // The CITTÀ entry is absent before any user type is picked and is awaited after
                // the picks.
                Assert.DoesNotContain("CITTÀ", screen.Read());
                screen.Pick("User type", "Installer");
                screen.Pick("User type", "Designer");
                screen.Pick("User type", "Installer");
                Assert.Contains("picker \"User type\": Designer  {Installer | Designer | Distributor}", Seen(stand, "entry \"CITTÀ\""));
                screen.Type("First name", "Ann");
                screen.Type("Last name", "Smith");
                screen.Type("E-mail", "jane@example.com");
                screen.Type("Company", "Smith Ltd");
                screen.Type("Password", "secret9");
                screen.Type("Confirm password", "secret9");
                screen.Tap("Privacy policy");
                Seen(stand, "== PrivacyPage\n(ico_back)\n(dalvato_logos)\nweb: We use your data only");
                screen.Tap("ico_back");
                stand.WaitFor("[Sign up]");

                screen.Tap("[Sign up]");
                // Opening the privacy page is not enough: the acceptance alert still appears until
                // the box is ticked.
                Seen(stand, "alert: Privacy policy | and I accept it");
                screen.Tap("Ok");

                screen.Tap("[ ]"); // the privacy box, the newsletter one being ticked
                screen.Tap("[ ]");
                screen.Tap("[Sign up]");
                // The first sign-up that passes every check uses Jane's address, which the server
                // refuses.
                Seen(stand, "alert: Error | This e-mail is already registered");
                screen.Tap("Ok");

                screen.Type("E-mail", "ann@example.com");
                screen.Tap("[Sign up]");
                Seen(stand, "Ann Smith\nE-mail\nann@example.com");
                Seen(stand, "Designer\nWaiting for approval");
                var ann = Newtonsoft.Json.Linq.JArray.Parse(Accounts(stand)).Single(a => (string)a["email"] == "ann@example.com");
                // Joining every role as "id status" and expecting exactly "7 request" checks that
                // the new account holds one role, waiting for approval.
                Assert.Equal("7 request", string.Join(",", ann["roles"].Select(r => r["id"] + " " + r["status"])));
            }
        }

        [Fact]
        public void RequestRole_SendsIt_TheAlertSaysSo_AndTheRoleShowsAsWaiting()
        {
            using (var stand = new Stand())
            {
                Screen screen = LogIn(stand);
                screen.Tap("[Request a role]");
                Seen(stand, "alert: Complete | Role request sent");
                Seen(stand, "Designer\nWaiting for approval");
                // The request button is gone once the role is waiting.
                Assert.DoesNotContain("[Request a role]", screen.Read());
            }
        }

        [Fact]
        public void ChangeEmail_SendsItAndTheProfileShowsTheNewAddress()
        {
            using (var stand = new Stand())
            {
                Screen screen = LogIn(stand);
                // Tapping the e-mail row opens the form for a new address.
                screen.Tap("jane@example.com");
                screen.Type("New e-mail", "jd@example.com");
                screen.Tap("Edit");
                Seen(stand, "E-mail\njd@example.com");
                Assert.Contains("\"email\": \"jd@example.com\"", Accounts(stand));
            }
        }

        [Fact]
        public void ChangePassword_PopupRefusesDifferentPasswords_StandInRefusesAWrongOldOne_AGoodChangeLogsOutAndLocksTheRestrictedDocuments()
        {
            using (var stand = new Stand())
            {
                Screen screen = LogIn(stand);
                // The masked row stands for the password and opens the change popup.
                screen.Tap("******");
                screen.Type("Current password", "secret1");
                screen.Type("New password", "newpass1");
                screen.Type("Confirm the new password", "newpass2");
                screen.Tap("Edit");
                Seen(stand, "entry \"New password\": ****\nThe passwords do not match\nentry \"Confirm the new password\": ****\nThe passwords do not match");

                // The new password keeps "newpass1" from the first try; only the current one and
                // the confirmation are typed again.
                screen.Type("Current password", "wrong1");
                screen.Type("Confirm the new password", "newpass1");
                screen.Tap("Edit");
                Seen(stand, "alert: Error | The current password is wrong");
                screen.Tap("Ok");

                screen.Tap("******");
                screen.Type("Current password", "secret1");
                screen.Type("New password", "newpass1");
                screen.Type("Confirm the new password", "newpass1");
                screen.Tap("Edit");
                Seen(stand, "alert: Complete | Password changed");
                // Empty login entries show that the change logged the user out.
                Seen(stand, "entry \"E-mail\":\nentry \"Password\":");
                Assert.Contains("\"password\": \"newpass1\"", Accounts(stand));
                screen.Tap("Ok");
                screen.Back();
                // Once logged out, the Documents of a product are expected to show the service
                // manual with a lock.
                DocumentsTests.OpenProduct(stand, "Documents");
                Assert.Contains("(lock.png)\nService manual", Seen(stand, "Service manual"));
            }
        }

        [Fact]
        public void Logout_AndDeleteAccountAfterItsConfirmation_ShowTheLoginAgain()
        {
            using (var stand = new Stand())
            {
                Screen screen = LogIn(stand);
                screen.Tap("[Log out]");
                string shown = Seen(stand, "entry \"E-mail\":\nentry \"Password\":");
                Assert.Contains("*Profile*", shown);

                // After the logout the screen is already on the login section, so the stand logs
                // in again with the default password.
                stand.LogIn();
                Seen(stand, "Designer\n[Request a role]");
                // Waits as LogIn does, so that a role fetch still running does not change the
                // screen during the taps below.
                stand.Host.Ui.Settle(1000, 30000);
                screen.Tap("Delete account in-app");
                Seen(stand, "alert: Delete account | Are you sure you want delete your in-app account?");
                screen.Tap("Cancel");
                // Cancel keeps the account and the logged-in profile.
                Assert.Contains("[Log out]", screen.Read());

                screen.Tap("Delete account in-app");
                screen.Tap("Ok");
                Assert.Contains("*Profile*", Seen(stand, "entry \"E-mail\":\nentry \"Password\":"));
            }
        }

        [Fact]
        public void WithTheServerDown_LoginShowsAConnectionError()
        {
            using (var stand = new Stand())
            {
                Screen screen = OpenLogin(stand);
                // The API stops only after the login section is open, so the login request is the
                // first call that meets the server down.
                stand.StopApi();
                screen.Type("E-mail", "jane@example.com");
                screen.Type("Password", "secret1");
                screen.Tap("[Log in]");
                Seen(stand, "alert: Connection error | Check your connection and retry.");
            }
        }
    }
}
