/*
 * The progress shown on the status bar during long exchanges: a message, a bar and an Abort
 * button. progressCallback (a ProgressDelegate) shows, moves and hides it, and answers whether the
 * user pressed Abort since the last operation ended (clear, which MainForm calls then), so that the
 * abort also stops the steps an operation has left.
 */
using System;
using System.Windows.Forms;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.UI
{
    public class StatusProgress
    {
        private ToolStripLabel locInfo;
        private ToolStripProgressBar locBar;
        private ToolStripButton locAbort;
        private Languages locLanguages;
        private bool locAbortRequested;

        public StatusProgress(ToolStripLabel info, ToolStripProgressBar bar, ToolStripButton abort, Languages languages)
        {
            locInfo = info;
            locBar = bar;
            locAbort = abort;
            locLanguages = languages;
            locAbort.Click += abortClick;
            setVisible(false);
        }

        public void close()
        {
            locAbort.Click -= abortClick;
            locLanguages = null;
        }

        private void abortClick(object sender, EventArgs e)
        {
            locAbortRequested = true;
        }

        private void setVisible(bool visible)
        {
            locInfo.Visible = visible;
            locBar.Visible = visible;
            locAbort.Visible = visible;
        }

        /// <summary>messageKey is "Section#Key" of the language file</summary>
        public bool progressCallback(ProgressAction action, string messageKey, int min, int max, int value)
        {
            switch (action)
            {
                case ProgressAction.show:
                    if (messageKey != null && locLanguages != null)
                    {
                        string[] key = messageKey.Split('#');
                        locInfo.Text = key.Length == 2 ? locLanguages.getMessage(key[0], key[1]) : messageKey;
                    }
                    locBar.Minimum = min;
                    locBar.Maximum = Math.Max(min, max);
                    locBar.Value = Math.Min(Math.Max(value, locBar.Minimum), locBar.Maximum);
                    locAbort.Enabled = true;
                    setVisible(true);
                    break;
                case ProgressAction.update:
                    locBar.Value = Math.Min(Math.Max(value, locBar.Minimum), locBar.Maximum);
                    break;
                case ProgressAction.hide:
                    setVisible(false);
                    break;
            }
            Application.DoEvents();
            return locAbortRequested;
        }

        public void clear()
        {
            locAbortRequested = false;
            setVisible(false);
        }

        public bool progressCheckAbort()
        {
            Application.DoEvents();
            return locAbortRequested;
        }
    }
}
