/*
 * Runs Build.ExecuteBuildSteps once the window is shown and displays its progress. Reports arrive
 * on the UI thread through Progress<BuildProgress> into Report, which fills the status box, the
 * mql box and the progress bar. When the build ends, whatever the outcome, RunBuild writes the
 * result, sets _done and turns the button into OK. Until _done is set, both the button and the
 * close box cancel the build instead of closing.
 */
using System;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace BLL.Forms
{
    /// <summary>
    /// Shows the progress of a build while it runs Build.ExecuteBuildSteps
    /// </summary>
    public class form_Build : Form
    {
        #region Fields

        private readonly ProgressBar _progressBar = new ProgressBar { Dock = DockStyle.Top };
        private readonly Label _result = new Label { Dock = DockStyle.Top, Height = 40 };
        private readonly PictureBox _picture = new PictureBox { Dock = DockStyle.Left, Width = 40, SizeMode = PictureBoxSizeMode.Zoom };
        private readonly TextBox _status = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both };
        private readonly TextBox _mql = new TextBox { Dock = DockStyle.Bottom, Height = 200, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both };
        private readonly Button _button = new Button { Dock = DockStyle.Bottom, Text = "Cancel" };
        /// <summary>
        /// One token covers the whole build; it is passed to the build and cancelled by the button
        /// or by an early close.
        /// </summary>
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private readonly StringBuilder _log = new StringBuilder();
        /// <summary>
        /// Also set when the user closes the window mid-build, so the window closes itself once the
        /// build stops.
        /// </summary>
        private bool _autoClose;
        private bool _done;

        #endregion

        #region Constructors

        /// <summary>
        /// 
        /// </summary>
        /// <param name="steps">the last step number of the build</param>
        /// <param name="autoClose">close when the build is done</param>
        public form_Build(int steps, bool autoClose)
        {
            _autoClose = autoClose;
            // Kept at 1 or more, so with zero steps the bar still runs from 0 to 1.
            _progressBar.Maximum = Math.Max(steps, 1);
            Text = Utils._T("Build");
            Size = new Size(700, 600);
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(_status);
            Controls.Add(_picture);
            Controls.Add(_mql);
            Controls.Add(_button);
            Controls.Add(_result);
            Controls.Add(_progressBar);

            _button.Click += (s, e) =>
            {
                if (_done) DialogResult = DialogResult.OK;
                else _cancel.Cancel();
            };
            // closing while the build runs cancels it; the window closes when the build has stopped
            FormClosing += (s, e) => { if (!_done) { _cancel.Cancel(); _autoClose = true; e.Cancel = true; } };
            // The build starts only when the window is shown, so the form must be shown, not just
            // constructed, for anything to run.
            Shown += async (s, e) => await RunBuild();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The text shown: each step's status and the result
        /// </summary>
        public string Log
        {
            get { return _log.ToString(); }
        }

        /// <summary>
        /// The reports marked Error, and a failed build
        /// </summary>
        public int ErrorCount { get; private set; }

        public Image ImageSuccess { get; set; }

        #endregion

        #region Functions

        private async Task RunBuild()
        {
            BuildStatus status;
            try
            {
                status = await Build.ExecuteBuildSteps(new Progress<BuildProgress>(Report), _cancel.Token);
            }
            catch (OperationCanceledException)
            {
                status = new BuildStatus { Message = Utils._T("Build Cancelled"), Status = false };
            }
            catch (Exception ex)
            {
                Utils.Log(ex);
                status = new BuildStatus { Message = Utils._T("Build Failed") + Environment.NewLine + ex.Message, Status = false };
            }

            // A failed or cancelled build counts as one more error on top of those reported by
            // steps; only success shows ImageSuccess.
            if (!status.Status) ErrorCount++;
            if (status.Status) _picture.Image = ImageSuccess;
            // Only the first line of the message goes in the result label; the full text goes to
            // the log.
            _result.Text = status.Message.Split('\n')[0].Trim();
            AddStatus(status.Message + Environment.NewLine);
            _progressBar.Value = _progressBar.Maximum;
            _done = true;
            _button.Text = "OK";

            if (_autoClose)
            {
                // With auto close, the dialog result tells the caller whether the build succeeded.
                DialogResult = status.Status ? DialogResult.OK : DialogResult.Cancel;
                Close();
            }
        }

        private void Report(BuildProgress progress)
        {
            if (progress.Error) ErrorCount++;
            // A report whose status is mql carries its text in Data, which replaces the lower box
            // rather than being logged.
            if (progress.Status == "mql") _mql.Text = progress.Data;
            else AddStatus(progress.Status);
            // The step is clamped to the bar's range, so a step of -1 shows 0 and a step past the
            // last shows the bar full.
            _progressBar.Value = Math.Min(Math.Max(progress.Step, 0), _progressBar.Maximum);
        }

        private void AddStatus(string text)
        {
            _log.Append(text);
            _status.AppendText(text);
        }

        #endregion
    }
}
