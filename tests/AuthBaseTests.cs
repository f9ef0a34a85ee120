/*
 * Tests AuthBase's sign-in rules against the shared UploadService, using TestAuth, a subclass that
 * keeps its saved login data in a field and records the URL it would open. Each test can read or
 * change that state between calls. Approve then fetches the recorded URL as a browser would. The
 * collection attribute gives these tests the same UploadService as CreoAddinTests and keeps the
 * two classes from running side by side, which matters because one test stops the service.
 */
using AddinBase.Api;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The sign-in rules of AuthBase and the upload service's answers, through Api.instance.
    /// </summary>
    [Collection("service")]
    public class AuthBaseTests
    {
        /// <summary>
        /// Storage and browser become fields: Data holds what AuthBase saves and stays null until
        /// something is saved, and Opened holds the last URL it asked to open.
        /// </summary>
        class TestAuth : AuthBase
        {
            public string Data;
            public string Opened;

            protected override string GetLoginData()
            {
                return Data;
            }

            protected override void PutLoginData(string data)
            {
                Data = data;
            }

            protected override void OpenUrl(string url)
            {
                Opened = url;
            }
        }

        readonly UploadService service;

        public AuthBaseTests(UploadService service)
        {
            this.service = service;
        }

        static void Approve(TestAuth auth)
        {
            // A plain GET of the opened page is what these tests count as the user's approval.
            new WebClient().DownloadString(auth.Opened);
        }

        [Fact]
        public void PendingSignInIsLoggedInOnTheTickAfterApproval()
        {
            var auth = new TestAuth();
            auth.Login();
            auth.TimerTick(null);
            Assert.False(auth.IsLogin());

            Approve(auth);
            auth.TimerTick(null);
            Assert.True(auth.IsLogin());
            Assert.NotNull(auth.GetToken());
        }

        [Fact]
        public void PollingStopsOnceTheDeviceCodeRunsOut()
        {
            var auth = new TestAuth();
            auth.Login();
            // Moves the saved EndLoginning one second into the past, so the next tick should treat
            // the device code as expired even though the page was approved.
            var loginData = JsonConvert.DeserializeObject<LoginData>(auth.Data);
            loginData.EndLoginning = DateTime.Now.AddSeconds(-1);
            auth.Data = JsonConvert.SerializeObject(loginData);

            Approve(auth);
            auth.TimerTick(null);
            Assert.False(auth.IsLogin());
        }

        [Fact]
        public void LogoutClearsTheToken()
        {
            var auth = new TestAuth();
            auth.Login();
            Approve(auth);
            auth.TimerTick(null);

            auth.Logout();
            Assert.False(auth.IsLogin());
            Assert.Null(auth.GetToken());
        }

        [Fact]
        public void LoginWithTheServiceDownWritesAndOpensNothing()
        {
            // With the process killed, Api's Post gets a WebException with no response and returns
            // null. The finally block restarts the service for the tests that follow.
            service.Stop();
            try
            {
                var auth = new TestAuth();
                auth.Login();
                Assert.Null(auth.Data);
                Assert.Null(auth.Opened);
            }
            finally
            {
                service.Start();
            }
        }

        [Fact]
        public void UploadWithAnUnknownTokenGetsTheServiceMessage()
        {
            // An empty temporary file is sent. Post reads the body of an error status too, so
            // response holds the service's message instead of being null.
            string file = Path.GetTempFileName();
            var response = Api.instance.PostAssemblyFile("unknown", file, progress => { }, "model.stp");
            Assert.Null(response.viewerUrl);
            Assert.Contains("Sign in first", response.message);
        }
    }
}
