/*
 * Shows one modeless status window with a caption label and a progress bar, and calls
 * Application.DoEvents after each change so it repaints while the caller keeps the UI thread busy.
 * ShowStatusForm must run first, because SetDescription and StepIt use the static label and bar it
 * creates. HideStatusForm closes, disposes and forgets the form.
 */
using System.Windows.Forms;

namespace QUANETIX.BT.Common.Forms
{
    public static class StatusFormService
    {
        private static Form form;

        private static Label label;

        private static ProgressBar progressBar;

        public static void ShowStatusForm(int maximum, string description, int value)
        {
            label = new Label { Text = description, Dock = DockStyle.Top, Height = 30 };
            progressBar = new ProgressBar { Maximum = maximum, Value = value, Step = 1, Dock = DockStyle.Bottom };
            form = new Form { Width = 400, Height = 100, StartPosition = FormStartPosition.CenterScreen, ControlBox = false };
            form.Controls.Add(label);
            form.Controls.Add(progressBar);
            form.Show();
            Application.DoEvents();
        }

        public static void SetDescription(string description)
        {
            label.Text = description;
            Application.DoEvents();
        }

        public static void StepIt()
        {
            // Step is 1, so the bar fills after (maximum minus the starting value) calls.
            progressBar.PerformStep();
            Application.DoEvents();
        }

        public static void HideStatusForm()
        {
            form?.Close();
            form?.Dispose();
            form = null;
        }
    }
}
