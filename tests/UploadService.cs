/*
 * Starts the upload service stub as a mono child process, passing the ApiUrl setting and a fresh
 * temporary Store folder, and blocks until the stub prints that it listens. xUnit creates one
 * instance for the "service" collection and disposes it after all of that collection's tests,
 * which kills the process. A test can call Stop and then Start to take the service down and bring
 * it back with the same Store.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the upload service stand-in at the ApiUrl setting, which CreoAddin.exe.config shares.
    /// </summary>
    public class UploadService : IDisposable
    {
        public static readonly string Url = ConfigurationManager.AppSettings["ApiUrl"];
        public readonly string Store = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Process process;

        public UploadService()
        {
            Start();
        }

        public void Start()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory.Replace("tests/bin", "stubs/UploadService/bin"), "UploadService.exe");
            process = Process.Start(new ProcessStartInfo("mono", exe + " " + Url + " " + Store)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // The stand-in prints a line once it listens.
            process.StandardOutput.ReadLine();
        }

        public void Stop()
        {
            // WaitForExit makes sure the process is gone before Stop returns.
            process.Kill();
            process.WaitForExit();
        }

        public void Dispose()
        {
            Stop();
        }
    }

    [CollectionDefinition("service")]
    public class UploadServiceCollection : ICollectionFixture<UploadService>
    {
    }
}
