/*
 * Runs the built CreoAddin.exe under mono against the Creo stub. It drives the add-in through
 * standard input and checks its standard output and addin-log.txt, while the shared UploadService
 * receives the uploads. Start sets BROWSER so that each page the add-in opens through xdg-open is
 * fetched by curl into openedPage. SignIn clicks once, waits for the approval page, then sleeps
 * past the timer's period. Each test ends with Exit, which sends exit, reads all output and
 * asserts exit code 0.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs CreoAddin.exe as the README starts it, clicking through the Creo stand-in's input.
    /// </summary>
    [Collection("service")]
    public class CreoAddinTests
    {
        /// <summary>
        /// Finds the add-in's build output by swapping tests/bin for CreoAddin/bin in this test's
        /// own base path, so the part after bin, such as the configuration folder, must match for
        /// both projects.
        /// </summary>
        static readonly string AddinDirectory = AppDomain.CurrentDomain.BaseDirectory.Replace("tests/bin", "CreoAddin/bin");
        /// <summary>
        /// Utils.Log appends here, since Utils places the log next to the add-in's assemblies.
        /// </summary>
        static readonly string LogFile = Path.Combine(AddinDirectory, "addin-log.txt");
        /// <summary>
        /// The name the add-in gives its command; one line with it makes the stub click that
        /// command.
        /// </summary>
        const string Click = "ElreLinUpload";

        readonly UploadService service;
        // The last page that the browser stand-in fetched.
        readonly string openedPage = Path.GetTempFileName();

        public CreoAddinTests(UploadService service)
        {
            this.service = service;
        }

        Process Start()
        {
            var info = new ProcessStartInfo("mono", Path.Combine(AddinDirectory, "CreoAddin.exe"))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            // Makes Mono resolve file paths regardless of case and backslashes.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            // xdg-open hands each page to $BROWSER: curl stands in for the user's browser.
            info.EnvironmentVariables["BROWSER"] = "curl -s -o " + openedPage;
            return Process.Start(info);
        }

        static string Exit(Process creo)
        {
            creo.StandardInput.WriteLine("exit");
            // ReadToEnd returns only once the add-in closes its output, so this blocks until the
            // process quits.
            string output = creo.StandardOutput.ReadToEnd();
            creo.WaitForExit();
            Assert.Equal(0, creo.ExitCode);
            return output;
        }

        void SignIn(Process creo)
        {
            creo.StandardInput.WriteLine(Click);
            WaitFor(() => File.ReadAllText(openedPage).Contains("approved"));
            // AuthBase's timer fetches the token within its 5-second period.
            Thread.Sleep(6000);
        }

        /// <summary>
        /// Polls up to 100 times, 100 ms apart, about 10 seconds, then returns without failing; a
        /// page that never arrives shows up only in the asserts after it.
        /// </summary>
        static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
        }

        [Fact]
        public void StartShowsTheButtonAndExitEndsCreo()
        {
            string output = Exit(Start());
            Assert.Contains("button \"C-Infinity Upload\"", output);
            Assert.Contains("TerminateActionListener.OnTerminate", File.ReadAllText(LogFile));
        }

        [Fact]
        public void FirstClickSignsInAndTheNextGoesToTheUpload()
        {
            var creo = Start();
            SignIn(creo);
            // No model is open, so the upload fails in the dialog and Creo goes on.
            creo.StandardInput.WriteLine(Click);
            Exit(creo);
            Assert.Contains("MiniProgress.SetError", File.ReadAllText(LogFile));
        }

        [Fact]
        public void ClickUploadsTheOpenModel()
        {
            // A unique name makes the single match in the store identify this upload. 200000
            // random bytes span four 64 KiB writes in PostAssemblyFile: 65536 × 3 = 196608, plus
            // 3392.
            string model = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".stp");
            var bytes = new byte[200000];
            new Random().NextBytes(bytes);
            File.WriteAllBytes(model, bytes);

            var creo = Start();
            creo.StandardInput.WriteLine("open " + model);
            SignIn(creo);
            creo.StandardInput.WriteLine(Click);
            Exit(creo);

            string name = Path.GetFileName(model);
            // Single throws if the name was stored zero times or more than once.
            string stored = Directory.GetFiles(service.Store, name, SearchOption.AllDirectories).Single();
            Assert.Equal(bytes, File.ReadAllBytes(stored));
            Assert.Contains("MiniProgress.SetOpenLink", File.ReadAllText(LogFile));
            // The viewer page reaches curl only after SetOpenLink's link is opened, so the test
            // waits for it before asserting.
            WaitFor(() => File.ReadAllText(openedPage).Contains(name + ": 200000 bytes"));
            Assert.Contains(name + ": 200000 bytes", File.ReadAllText(openedPage));
        }
    }
}
