// Test steps for a logged-in app (for every test that starts from the home page): a verified, unpaid user on the stand-in
// server, logged in through the login page.
using System;
using System.Threading;

namespace Game.Tests
{
    public static class LoginSteps
    {
        public const string Page = "MainCanvas/SaveArea/LoginPage/Landscape/";
        /// <summary>
        /// Shared by every test in the process; Interlocked keeps numbers unique when xUnit runs
        /// test classes in parallel.
        /// </summary>
        static int _users;

        /// <summary>A new user on the stand-in server (verified unless told otherwise; no credits, no subscription).</summary>
        public static ServerData.Account NewUser(bool verified = true)
        {
            int n = Interlocked.Increment(ref _users);
            // n makes the password, name and phone unique in this process, and the Guid makes the
            // e-mail unique across runs. For n = 3: "Secret-3", "User 3", "+85260000003".
            return StubServer.Current.AddUser($"user{n}.{Guid.NewGuid():N}@example.com", "Secret-" + n, "User " + n, "+852" + (60000000 + n), verified);
        }

        /// <summary>Waits until the login page is ready (its controller has started and filled the fields).</summary>
        public static void WaitForLoginPage(TestApp app) => app.WaitFor(() => app.Controller<LoginController>()?.GoogleAuth != null, 15, "login page");

        /// <summary>Types the e-mail and password and clicks Login.</summary>
        public static void Login(TestApp app, string email, string password) =>
            app.Run($"type {Page}UserIDIF {email}", $"type {Page}PasswordIF {password}", $"click {Page}LoginBtn");

        /// <summary>Waits until the home page shows for a logged-in user whose account state is read (profile, billing).</summary>
        public static MainController WaitForHome(TestApp app)
        {
            var mc = app.Controller<MainController>();
            // The page alone is not enough: a non-null Subscription shows that billing has been
            // read too.
            app.WaitFor(() => app.Find("MainCanvas/SaveArea/HomePage").activeSelf && mc.IsLogined && mc.UserData.Subscription != null, 20, "home page");
            return mc;
        }

        /// <summary>Registers a verified user on the server and logs in through the login page; returns when the home page shows.</summary>
        public static ServerData.Account RegisterAndLogin(TestApp app)
        {
            var user = NewUser();
            WaitForLoginPage(app);
            Login(app, user.Email, user.Password);
            WaitForHome(app);
            return user;
        }
    }
}
