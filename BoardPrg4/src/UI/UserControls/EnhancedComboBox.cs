/*
 * Replaces the combo box's ordinary key handling with type-to-jump. Characters typed within
 * keysTimeout milliseconds of each other build a prefix, and the first item starting with that
 * prefix is selected. A longer pause clears the prefix first, so typing after it starts a fresh
 * search.
 */
using System;
using System.Windows.Forms;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.UI.UserControls
{
    /// <summary>
    /// Enhanced ComboBox
    /// - Support quick access to items, typing pattern
    /// </summary>
    public class EnhancedComboBox : ComboBox
    {
        // Member variables
        bool locClosing;                // true when close() was called
        /// <summary>
        /// The largest gap in milliseconds between keystrokes that still extends the pattern. It
        /// starts at DEF_TIMEOUT.
        /// </summary>
        int  locKeysTimeout;
        DateTime locLastKeyTiming;
        /// <summary>
        /// Typed characters accumulated since the last restart.
        /// </summary>
        string locPattern;
        // Constants
        protected const string ERR_OBJECT_CLOSED  = "'EnhancedComboBox' object already closed";
        protected const int    DEF_TIMEOUT        = 1000; 
        // -----------

        public EnhancedComboBox()
        {
            locClosing = false;
            locKeysTimeout = DEF_TIMEOUT;
            // -----------
            FlatStyle = FlatStyle.Flat;
            restartEditing();
       }

        public void close()
        {
            if (locClosing) 
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            // -----------
            locClosing = true;
        }

        /// <summary>
        /// Timeout for keys during jump
        /// </summary>
        public int keysTimeout
        {
            get
            {
                if (locClosing) 
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return DEF_TIMEOUT;
                }
                return locKeysTimeout;
            }
            set
            {
                if (locClosing) 
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }
                locKeysTimeout = value;
            }
        }
        /// <summary>
        /// Called when key is pressed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Marking every key as handled stops the default ComboBox key handling, so only this
            // search moves the selection.
            e.Handled = true;
            // -----------
            if (DateTime.Now.Subtract(locLastKeyTiming).TotalMilliseconds > locKeysTimeout)
            {
                restartEditing();
            }
            locLastKeyTiming = DateTime.Now;
            if (char.IsControl(e.KeyChar))
            {
                if (e.KeyChar == '\b' && locPattern.Length > 0)
                {
                    locPattern = locPattern.Substring(0, locPattern.Length - 1);
                }
                return;
            }
            locPattern += e.KeyChar.ToString();
            // FindString does a case-insensitive prefix search from the first item. When nothing
            // matches, the selection stays put and the unmatched character remains in the pattern.
            int ind = FindString(locPattern);
            if (ind >= 0)
            {
                SelectedIndex = ind;
            }
        }

        /// <summary>
        /// Clears the pattern and stamps the current time, so the next keystroke is measured from
        /// here.
        /// </summary>
        private void restartEditing()
        {
            if (locClosing) 
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            // -----------
            locPattern = "";
            locLastKeyTiming = DateTime.Now;
        }
    }
}
