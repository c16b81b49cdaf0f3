/*
 * Shows a small fixed dialog whose only control is a progress bar, and once it is shown, downloads
 * the file named by Program.GpsDump into Program.FlightsFolder without blocking the dialog. The
 * WebClient's progress events move the bar. Its completion event disposes the client and closes
 * the dialog, so a caller using ShowDialog waits until the transfer ends.
 */
namespace GalviTec
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Net;
    using System.Windows.Forms;

    /// <summary>
    /// Fetches the downloader named by the config into the flights folder, showing the progress,
    /// and closes itself when the transfer ends.
    /// </summary>
    public class DownloadingGpsdump : Form
    {
        private ProgressBar progress;
        private WebClient client;

        public DownloadingGpsdump()
        {
            this.progress = new ProgressBar();
            this.progress.Dock = DockStyle.Fill;
            base.Controls.Add(this.progress);
            base.ClientSize = new Size(300, 23);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = Program.GpsDump;
            // The download starts on Shown rather than in the constructor, so the events arrive
            // once the dialog is visible and its message loop is running.
            base.Shown += new EventHandler(this.DownloadingGpsdump_Shown);
        }

        private void DownloadingGpsdump_Shown(object sender, EventArgs e)
        {
            this.client = new WebClient();
            this.client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(this.client_DownloadProgressChanged);
            this.client.DownloadFileCompleted += new AsyncCompletedEventHandler(this.client_DownloadFileCompleted);
            // Program.GpsDump is both the remote and the local file name, so the file lands in the
            // flights folder under the name later checks look for.
            this.client.DownloadFileAsync(new Uri("http://www.gethome.no/stein/gpsdump/" + Program.GpsDump), Program.FlightsFolder + "\\" + Program.GpsDump);
        }

        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100, which matches the bar's default Minimum and
            // Maximum.
            this.progress.Value = e.ProgressPercentage;
        }

        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Completion fires on success, error or cancellation alike, and the client is released
            // before Close ends the dialog.
            this.client.Dispose();
            this.Close();
        }
    }
}
