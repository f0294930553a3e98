/*
 * Collects error messages, logging each one as it is added, and shows them together in a message
 * box. After close() the list is emptied, and every later call only logs that the object is
 * closed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz.Utility
{
    public class ErrorUtil : List<string>
    {
        private const string ERR_OBJECT_CLOSED = "'ErrorUtil' object already closed";
        protected bool locClosing;

        public ErrorUtil()
        {
            locClosing = false;
        }

        public void close()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;
            Clear();
        }

        /// <summary>
        /// Hides List.Add, so the closed check and the logging apply only when the call goes
        /// through an ErrorUtil reference; inherited methods such as AddRange skip both.
        /// </summary>
        public new void Add(string item)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            base.Add(item);
            Logger.LogError(item);
        }

        public void showErrors()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            // A newline comes before each line, so the text starts with an empty line; the box is
            // shown even when the list is empty.
            string errorMessage = "";
            foreach (string line in this)
            {
                errorMessage += Environment.NewLine;
                errorMessage += line;
            }
            MessageBox.Show(errorMessage);
        }
    }
}
