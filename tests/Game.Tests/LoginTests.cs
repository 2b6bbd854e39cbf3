// Login and account — every way in from the login page, the account state after it, and logout.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Assets.SimpleSignIn.Google.Scripts;
using Unity.Services.Authentication;
using Unity.Services.CloudSave;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LoginTests
    {
        /// <summary>
        /// Home and Logout are full scene paths used with app.Find and click commands. Reg, Ver,
        /// Forgot and Reset below are joined straight onto P, and widget names are joined straight
        /// onto them, so each of these prefixes ends in a slash.
        /// </summary>
        const string P = LoginSteps.Page, Home = "MainCanvas/SaveArea/HomePage", Logout = Home + "/Landscape/SelectPage/LogoutBtn";
        /// <summary>
        /// Both of these paths contain "Scroll View", which has a space, so every command that uses
        /// Reg or Ver quotes the whole path. The Forgot and Reset paths have no spaces and are
        /// typed unquoted.
        /// </summary>
        const string Reg = P + "Register/Scroll View/Viewport/Content/", Ver = P + "VerifyEmail/Scroll View/Viewport/Content/";
        const string Forgot = P + "ForgetPassword/Page1/Viewport/Content/", Reset = P + "ForgetPassword/Page2/Viewport/Content/";

        /// <summary>
        /// Expected messages come from the same localization lookup the app uses, under the "Login"
        /// table. Assertions therefore compare against the current language's text rather than
        /// fixed strings.
        /// </summary>
        static string L(string key) => VersionSelect.Instance.GetLocalizedString(key, "Login");
        /// <summary>
        /// Waits for the login page before fetching the LoginView, so the text and panel fields the
        /// tests read are already in place.
        /// </summary>
        static LoginView View(TestApp app) { LoginSteps.WaitForLoginPage(app); return app.Get<LoginView>("MainCanvas/SaveArea/LoginPage"); }
        /// <summary>
        /// Returns a six-digit code that is sure to differ from the given one. "000000" gives
        /// "111111", and any other code gives "000000". It is used to type a wrong code that cannot
        /// match by chance.
        /// </summary>
        static string Other(string code) => code == "000000" ? "111111" : "000000";
        /// <summary>
        /// Counts the stub's recorded requests whose path ends with the given suffix. The total
        /// includes earlier requests, so tests take a count before an action and compare against it
        /// afterwards.
        /// </summary>
        static int Count(string request) => StubServer.Current.Requests.Count(r => r.EndsWith(request));

        [Fact]
        public void EmailLoginOpensHomeWithTheAccountAndRefusesWrongPasswordOrUnverifiedUser()
        {
            using var app = new TestApp();
            var lv = View(app);
            var user = LoginSteps.NewUser();
            var unverified = LoginSteps.NewUser(verified: false);

            // The three logins run on one page in this order: wrong password, unverified user,
            // good user. Each step waits for its result, so the next typing does not race the
            // previous response.
            LoginSteps.Login(app, user.Email, "wrong-password");
            app.WaitFor(() => lv.LoginMeg_land.text == L("InvalidEmailOrPassword"), 10, "wrong password message");
            LoginSteps.Login(app, unverified.Email, unverified.Password);
            app.WaitFor(() => lv.VerifyEmailPanel_land.gameObject.activeSelf, 10, "verify-email panel");
            Assert.Equal(L("EmailNotVerified"), lv.VerifyEmailTitle_land.text);
            Assert.Equal(unverified.Email, lv.VerifyEmailUserID_land.text);
            // The unverified user's password is correct, yet the home page must stay hidden.
            Assert.False(app.Find(Home).activeSelf);

            LoginSteps.Login(app, user.Email, user.Password);
            var ud = LoginSteps.WaitForHome(app).UserData;
            // Comparing tuples checks all four account fields in one assert, and a failure shows
            // the whole tuple.
            Assert.Equal((user.Id, user.Email, user.Name, user.Credit), (ud.AccountID, ud.Email, ud.UserName, ud.OwnCredit));
        }

        [Fact]
        public void KeepLoginLogsInAtTheNextStartUntilTheTokenExpires()
        {
            // Runs one session with KeepLogin ticked and returns that app's data path. A later
            // TestApp started on the same directory then acts as the next start of the same
            // install. The stub's token lifetime is set before login and put back to one hour in
            // finally, even if a step fails.
            string KeepLogin(TimeSpan lifetime, out ServerData.Account user)
            {
                using var app = new TestApp();
                StubServer.Current.TokenLifetime = lifetime;
                try
                {
                    LoginSteps.WaitForLoginPage(app);
                    user = LoginSteps.NewUser();
                    app.Run($"click {P}KeepLoginToggle");
                    LoginSteps.Login(app, user.Email, user.Password);
                    LoginSteps.WaitForHome(app);
                    return app.DataPath;
                }
                finally { StubServer.Current.TokenLifetime = TimeSpan.FromHours(1); }
            }

            // A one-hour token is still valid at the next start, so the second app must reach home
            // without any typing on the login page.
            var dir = KeepLogin(TimeSpan.FromHours(1), out var user);
            using (var app = new TestApp(dir))
            {
                var ud = LoginSteps.WaitForHome(app).UserData;
                Assert.Equal(user.Id, ud.AccountID);
                Assert.False(string.IsNullOrEmpty(ud.Token)); // the kept token signs the next requests
                Assert.DoesNotContain("[Exception]", app.Output);
            }

            // With a three-second token and a 3.5-second sleep, the kept token has expired before
            // the second app starts. The app must then fall back to the login page.
            dir = KeepLogin(TimeSpan.FromSeconds(3), out user);
            Thread.Sleep(3500);
            using (var app = new TestApp(dir))
            {
                var lv = View(app);
                // Gives the app time to try the expired token and settle on the login page before
                // its state is read.
                app.Run("wait 1.5");
                // the page remembers the e-mail; the password was not kept on the device
                Assert.Equal((user.Email, ""), (lv.UserID_land.text, lv.UserPW_land.text));
                Assert.False(app.Controller<MainController>().IsLogined);
                Assert.True(app.Find("MainCanvas/SaveArea/LoginPage").activeSelf);
                Assert.False(app.Find(Home).activeSelf);
            }
        }

        [Fact]
        public void PhoneLoginWithTheSmsCodeAndRefusesAWrongCode()
        {
            using var app = new TestApp();
            var lv = View(app);
            var user = LoginSteps.NewUser();
            // 59999999 belongs to no account, so sending the code must show the no-account message
            // and not issue an SMS.
            app.Run($"click {P}ToPhoneLoginBtn", $"type {P}PhoneLogin/PhoneIF 59999999", $"click {P}PhoneLogin/OTPIF/SendOTP");
            app.WaitFor(() => lv.LoginMeg_land.text == L("NoAccountWithPhone"), 10, "no account message");

            app.Run($"type {P}PhoneLogin/PhoneIF {user.Phone.Substring(4)}", $"click {P}PhoneLogin/OTPIF/SendOTP");
            // Waiting for both a code and a matching session ensures the code was issued for this
            // app's request.
            app.WaitFor(() => user.Otp != null && AppConfig.PhoneLoginSession == user.OtpSession, 10, "SMS code");
            // The stub prints each SMS to the app output, so this checks that the code went to the
            // account's full number.
            Assert.Contains($"to {user.Phone}: your login code is {user.Otp}", app.Output);
            // The real code is kept so it can be typed after the wrong one, which comes from
            // Other.
            string code = user.Otp;
            app.Run($"type {P}PhoneLogin/OTPIF {Other(code)}", $"click {P}LoginBtn");
            app.WaitFor(() => lv.LoginMeg_land.text == L("InvalidOTP"), 10, "wrong code message");
            Assert.False(app.Find(Home).activeSelf);

            app.Run($"type {P}PhoneLogin/OTPIF {code}", $"click {P}LoginBtn");
            var ud = LoginSteps.WaitForHome(app).UserData;
            Assert.Equal((user.Id, user.Email), (ud.AccountID, ud.Email));
        }

        [Fact]
        public void RegisterVerifyWithTheResentCodeAndRefuseTheSameEmailAgain()
        {
            using var app = new TestApp();
            var lv = View(app);
            // A fresh GUID address keeps this registration from clashing with accounts made
            // earlier on the stub. The last step reuses it on purpose.
            string email = $"new.{Guid.NewGuid():N}@example.com";
            // The commands are kept in an array so the exact same registration can be replayed at
            // the end.
            string[] register = { $"type \"{Reg}EmailIF\" {email}", $"type \"{Reg}PasswordIF\" Secret-9", $"type \"{Reg}ConfirmPasswordIF\" Secret-9",
                $"type \"{Reg}NameIF\" New User", $"type \"{Reg}CompanyName\" Acme", $"type \"{Reg}Phone\" 61234567", $"click \"{Reg}RegisterBtn\"" };
            app.Run($"click {P}RegisterBtn").Run(register);
            app.WaitFor(() => lv.VerifyEmailPanel_land.gameObject.activeSelf, 10, "verify-email panel");
            Assert.Equal(L("UserRegistered"), lv.RegisterMsg.text);
            Assert.Equal(L("UserRegistered"), lv.VerifyEmailTitle_land.text);
            // This is the stub's own record. The phone typed as 61234567 is stored as
            // +85261234567, so the asserted value shows the prefix that ends up in front of the
            // typed number.
            var user = StubServer.Current.Accounts[email];
            Assert.Equal(("New User", "Acme", "+85261234567", false), (user.Name, user.Company, user.Phone, user.Verified));

            // The first code is saved to prove that the resend replaced it: that code must now be
            // refused, and only the new one verifies.
            string first = user.Code;
            app.Run($"click \"{Ver}Resend\"");
            app.WaitFor(() => lv.VerifyEmailMsg.text == L("CodeResent"), 10, "code resent");
            Assert.NotEqual(first, user.Code);
            Assert.Contains($"to {email}: your verification code is {user.Code}", app.Output);
            app.Run($"type \"{Ver}code\" {first}", $"click \"{Ver}VerifyBtn\"");
            app.WaitFor(() => lv.VerifyEmailMsg.text == L("InvalidVerifyCode"), 10, "old code refused");
            app.Run($"type \"{Ver}code\" {user.Code}", $"click \"{Ver}VerifyBtn\"");
            app.WaitFor(() => lv.OtherMeg_land.text == L("EmailVerified"), 10, "e-mail verified");
            // user is the stub's live record, so Verified changes in place once the verify request
            // succeeds.
            Assert.True(user.Verified);
            Assert.False(lv.VerifyEmailPanel_land.gameObject.activeSelf);

            // Replays the same registration. The address now exists on the stub, so the page must
            // report that the user already exists.
            app.Run($"click {P}RegisterBtn").Run(register);
            app.WaitFor(() => lv.RegisterMsg.text == L("UserAlreadyExists"), 10, "user exists message");
        }

        /// <summary>Stdin as a user types it: each line is read when the player asks for it.</summary>
        sealed class TypedLines : System.IO.TextReader
        {
            /// <summary>
            /// The enumerator is pulled lazily. Each ReadLine runs the producing iterator up to its
            /// next yield, so any waits and asserts between yields happen at the moment the reader
            /// asks for the next line.
            /// </summary>
            readonly IEnumerator<string> _lines;
            public TypedLines(IEnumerable<string> lines) => _lines = lines.GetEnumerator();
            /// <summary>
            /// Returns null once the lines run out, which is how a TextReader signals end of input.
            /// </summary>
            public override string ReadLine() => _lines.MoveNext() ? _lines.Current : null;
        }

        [Fact]
        public void ForgotPasswordResetsWithTheCodeAndTheNewPasswordLogsIn()
        {
            // run by the player on stdin, which it reads line by line as it runs: the code that the server prints after the
            // request is read off and typed in the same run (each request makes a new code)
            using var app = new TestApp(boot: false);
            var user = LoginSteps.NewUser();
            // Taken before the flow, so the final check can require exactly two more
            // reset-password requests.
            int resets = Count("/auth/reset-password");
            IEnumerable<string> Typed()
            {
                var lv = View(app);
                foreach (var line in new[] { $"click {P}ForgetPWBtn", $"type {Forgot}EmailIF {user.Email}", $"click {Forgot}Submit" }) yield return line;
                app.WaitFor(() => lv.ForgetPWStep2.gameObject.activeSelf, 10, "reset step");
                Assert.Equal(L("ResetCodeSent"), lv.ForgetPWMsg.text);
                Assert.Equal(user.Email, lv.ResetPWUserID_land.text);
                // Reads the code from the line the stub printed; Groups[1] is the \S+ part.
                // Matching it against ResetCode ties the printed code to this request.
                string code = System.Text.RegularExpressions.Regex.Match(app.Output, $"to {user.Email}: your password reset code is (\\S+)").Groups[1].Value;
                Assert.Equal(user.ResetCode, code);

                // A wrong code with a valid, matching new password isolates the code check as the
                // reason for refusal.
                foreach (var line in new[] { $"type {Reset}Code {Other(code)}", $"type {Reset}PasswordIF New-pass-1", $"type {Reset}ConfirmPasswordIF New-pass-1", $"click {Reset}Submit" }) yield return line;
                app.WaitFor(() => lv.ResetPWMsg.text == L("InvalidExpiredCode"), 10, "wrong code message");
                foreach (var line in new[] { $"type {Reset}Code {code}", $"click {Reset}Submit" }) yield return line;
                app.WaitFor(() => lv.OtherMeg_land.text == L("PasswordResetOk"), 10, "password reset");
                Assert.False(lv.ForgetPWPanel_land.gameObject.activeSelf);
                // Exactly two more reset-password requests must have been sent since the count at
                // the start.
                Assert.Equal(resets + 2, Count("/auth/reset-password"));
                foreach (var line in new[] { $"type {P}UserIDIF {user.Email}", $"type {P}PasswordIF New-pass-1", $"click {P}LoginBtn" }) yield return line;
            }
            // Console input is swapped for the typed lines and restored in finally, so later tests
            // get the real console even if Main throws.
            var stdin = Console.In;
            Console.SetIn(new TypedLines(Typed()));
            try { Player.Program.Main(new string[0]); }
            finally { Console.SetIn(stdin); }
            // By the time Main returns, the final login line has been consumed, so the test only
            // has to wait for home.
            Assert.Equal(user.Id, LoginSteps.WaitForHome(app).UserData.AccountID);
        }

        [Fact]
        public void GoogleSignInAndSsoEndOnTheHomePage()
        {
            using (var app = new TestApp())
            {
                LoginSteps.WaitForLoginPage(app);
                app.Run($"click {P}GoogleLoginBtn");
                var ud = LoginSteps.WaitForHome(app).UserData;
                // The Google sign-in on the stub uses a fixed identity. The account it creates is
                // looked up by that address and must match the user data shown.
                var user = StubServer.Current.Accounts[GoogleAuth.StubEmail];
                Assert.Equal((user.Id, GoogleAuth.StubEmail, GoogleAuth.StubName), (ud.AccountID, ud.Email, ud.UserName));
            }
            using (var app = new TestApp())
            {
                LoginSteps.WaitForLoginPage(app);
                app.Run($"click {P}SSOLoginBtn");
                // SSO goes through an opened URL and a redirect request, so the test waits only
                // for the home page and checks those steps afterwards.
                app.WaitFor(() => app.Find(Home).activeSelf, 10, "home page after SSO");
                Assert.Contains("OpenURL: https://sample-tenant.b2clogin.example/", app.Output);
                Assert.Contains("GET /redirect.sample-shop.example/", StubServer.Current.Requests);
                // After SSO the stored token must be exactly 32 lowercase hex digits.
                Assert.Matches("^[0-9a-f]{32}$", PlayerPrefs.GetString("UserToken"));
                Assert.False(InAppBrowser.IsOpen);
            }
        }

        [Fact]
        public async Task AccountAfterLoginReadsTheFreeTriesAndCreatesAnUnpaidCustomer()
        {
            using var app = new TestApp();
            // Counted before registering, so the later check shows that logging in triggered no
            // top-up.
            int topUps = Count("/credit/topup");
            var user = LoginSteps.RegisterAndLogin(app);
            var ud = app.Controller<MainController>().UserData;
            Assert.True(AuthenticationService.Instance.IsSignedIn);
            // New accounts start with five free tries, both in user data and under the
            // "trialcount" key in Unity Cloud Save.
            Assert.Equal(5, ud.FreeCredit);
            var saved = await CloudSaveService.Instance.Data.Player.LoadAsync(new HashSet<string> { "trialcount" });
            Assert.Equal(5, saved["trialcount"].Value.GetAs<int>());
            // Login created a customer record on the stub, keyed by account ID and holding the
            // account's email.
            Assert.Equal(user.Email, (string)StubServer.Current.Customers[user.Id]["email"]);
            Assert.Equal(user.Id, ud.Subscription.CustomerId);
            Assert.False(ud.Subscription.HasActiveSubscription);
            // Leaves time for any late top-up request before recounting. Without a subscription,
            // none may be sent and own credit stays 0.
            app.Run("wait 0.5");
            Assert.Equal(topUps, Count("/credit/topup"));
            Assert.Equal(0, ud.OwnCredit);
        }

        [Fact]
        public void MonthlyCreditsComeOnlyWithAnActiveSubscriptionAndOncePerMonth()
        {
            using var app = new TestApp();
            var user = LoginSteps.RegisterAndLogin(app);
            var mc = app.Controller<MainController>();
            // Logs out through the home page button, waits until the controller reports logged
            // out, then logs in again. The app keeps running, so the stub's state carries over
            // between rounds.
            void Relogin()
            {
                app.Run($"click {Logout}");
                app.WaitFor(() => !mc.IsLogined, 10, "logout");
                LoginSteps.Login(app, user.Email, user.Password);
                LoginSteps.WaitForHome(app);
            }

            int topUps = Count("/credit/topup");
            Relogin(); // an existing customer without a subscription stays unpaid
            app.Run("wait 1");
            Assert.False(mc.UserData.Subscription.HasActiveSubscription);
            Assert.Equal(topUps, Count("/credit/topup"));

            // MarkPaid gives the account a paid subscription on the stub and returns that
            // subscription record, whose meta_data is watched below.
            var sub = StubServer.Current.MarkPaid(user.Id);
            Relogin();
            Assert.True(mc.UserData.Subscription.HasActiveSubscription);
            // The monthly top-up must raise credit to 1388 both in the app and on the stub.
            app.WaitFor(() => mc.UserData.OwnCredit == 1388, 10, "monthly credits");
            Assert.Equal(1388, user.Credit);
            // The ?[] guard covers meta_data being null until the top-up day is written.
            app.WaitFor(() => sub["meta_data"]?["last_monthlycredits_day"] != null, 10, "top-up day recorded");

            // A third login after the top-up day is recorded must send no new top-up and leave
            // credit at 1388 on both sides.
            topUps = Count("/credit/topup");
            Relogin();
            app.Run("wait 1");
            Assert.Equal((topUps, 1388, 1388), (Count("/credit/topup"), mc.UserData.OwnCredit, user.Credit));
        }

        [Fact]
        public async Task LogoutClearsTheLoginAndSignsOutOfUnityCloud()
        {
            using var app = new TestApp();
            LoginSteps.WaitForLoginPage(app);
            var user = LoginSteps.NewUser();
            app.Run($"click {P}KeepLoginToggle");
            LoginSteps.Login(app, user.Email, user.Password);
            var mc = LoginSteps.WaitForHome(app);
            // Ticking the toggle stores IsKeepLogin as 1.
            Assert.Equal(1, AppConfig.IsKeepLogin);
            // Saving 2 differs from the 5 a new account starts with. Reading 2 after logging in
            // again shows the same Unity player was signed back in.
            await CloudSaveService.Instance.Data.Player.SaveAsync(new Dictionary<string, object> { ["trialcount"] = 2 });

            app.Run($"click {Logout}");
            app.WaitFor(() => app.Find("MainCanvas/SaveArea/LoginPage").activeSelf && !app.Find(Home).activeSelf, 10, "login page");
            // Logout resets the controller to an unnamed guest state and clears both the
            // keep-login flag and the token.
            Assert.Equal((false, "Guest", 0, ""), (mc.IsLogined, mc.UserData.UserName, AppConfig.IsKeepLogin, AppConfig.Token));
            Assert.False(AuthenticationService.Instance.IsSignedIn);

            // logging in again signs in to the same Unity player and reads its stored tries
            LoginSteps.Login(app, user.Email, user.Password);
            Assert.Equal(2, LoginSteps.WaitForHome(app).UserData.FreeCredit);
        }
    }
}
