using AddinBase.Interface;
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace AddinBase.UI
{
    /// <summary>
    /// A small progress window on a thread of its own; the worker's calls reach it through Invoke.
    /// </summary>
    public class MiniProgress : IProcessDialog
    {
        /// <summary>
        /// How long an error stays readable before the caller closes the window.
        /// </summary>
        private const int ErrorShownMs = 5000;

        private Form form;
        private ProgressBar progressBar;
        private LinkLabel messageLabel;

        /// <summary>
        /// Returns once the window is shown, so that it can take the calls below.
        /// </summary>
        public void ShowInThread()
        {
            var shown = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                progressBar = new ProgressBar { Dock = DockStyle.Top };
                messageLabel = new LinkLabel { Dock = DockStyle.Fill, LinkArea = new LinkArea(0, 0) };
                messageLabel.LinkClicked += (sender, e) => Utils.OpenUrl(messageLabel.Text);
                form = new Form { Text = "Upload", ClientSize = new Size(400, 70), TopMost = true };
                form.Controls.Add(messageLabel);
                form.Controls.Add(progressBar);
                form.Shown += (sender, e) => shown.Set();
                Application.Run(form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            shown.WaitOne();
        }

        public void SetProgress(int progress)
        {
            form.Invoke((Action)(() => progressBar.Value = progress));
        }

        public void SetOpenLink(string url)
        {
            Utils.Log("MiniProgress.SetOpenLink " + url);
            form.Invoke((Action)(() =>
            {
                messageLabel.Text = url;
                messageLabel.LinkArea = new LinkArea(0, url.Length);
            }));
        }

        public void SetError(string error)
        {
            Utils.Log("MiniProgress.SetError " + error);
            form.Invoke((Action)(() =>
            {
                messageLabel.Text = error;
                messageLabel.ForeColor = Color.Red;
            }));
            Thread.Sleep(ErrorShownMs);
        }

        /// <summary>
        /// Hides the window first: Mono's X11 driver leaves a closed window on the screen.
        /// </summary>
        public void CloseInThread()
        {
            form.Invoke((Action)(() =>
            {
                form.Hide();
                form.Close();
            }));
        }
    }
}
