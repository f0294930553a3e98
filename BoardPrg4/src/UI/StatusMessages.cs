/*
 * The stack of status-bar messages: push shows a message given as "Section#Key" of the language
 * file, pop goes back to the one below it (nothing when the stack is empty).
 */
using System.Collections.Generic;
using System.Windows.Forms;
using BoardPrg4.Biz;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.UI
{
    /// <summary>
    /// Keeps the keys rather than the shown texts, so show can look the top key up again and the
    /// label follows a language change.
    /// </summary>
    public class StatusMessages : Ilocalized
    {
        private Languages locLanguages;
        private ToolStripLabel locLabel;
        /// <summary>
        /// The top key is the one on the label; a key that does not split into exactly two parts at
        /// '#' is shown as it stands.
        /// </summary>
        private Stack<string> locKeys = new Stack<string>();

        public StatusMessages(Languages languages, ToolStripLabel label)
        {
            locLanguages = languages;
            locLabel = label;
        }

        public void push(string key)
        {
            locKeys.Push(key);
            show();
        }

        public void pop()
        {
            // Pop on an empty Stack throws, so the count is checked first; the label is refreshed
            // either way.
            if (locKeys.Count > 0)
                locKeys.Pop();
            show();
        }

        public void close()
        {
            locKeys.Clear();
            locLanguages = null;
            locLabel = null;
        }

        private void show()
        {
            // After close the label is null, so later pushes still stack keys but change nothing
            // on screen.
            if (locLabel == null)
                return;
            string text = "";
            if (locKeys.Count > 0 && locLanguages != null)
            {
                // For example "Main#Ready" splits into two parts and gives getMessage("Main",
                // "Ready"), while "a#b#c" splits into three and is shown raw.
                string[] key = locKeys.Peek().Split('#');
                text = key.Length == 2 ? locLanguages.getMessage(key[0], key[1]) : locKeys.Peek();
            }
            locLabel.Text = text;
            // Refresh repaints the strip at once instead of waiting for the message loop.
            if (locLabel.Owner != null)
                locLabel.Owner.Refresh();
        }

        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages)
        {
            // A null languages keeps the previous one.
            if (languages != null)
                locLanguages = languages;
            show();
        }
    }
}
