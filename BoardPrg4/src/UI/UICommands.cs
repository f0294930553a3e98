/*
 * Keeps commands in first-in, first-out order: Push appends at the end and Pop takes from index 0.
 * close closes and removes every held command, after which Push and Pop only log an error.
 */
using System;
using System.Collections.Generic;

using BoardPrg4.GenericBiz;

namespace BoardPrg4.UI
{
    public class UICommands : List<UICommand>
    {
        const string ERR_OBJECT_CLOSED = "'UICommands' object already closed";

        Boolean locClosing;

        public UICommands()
        {
            locClosing = false;
        }

        public void close()
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }
            locClosing = true;
            foreach (UICommand item in this) item.close();
            Clear();
        }

        public void Push(UICommand command)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }
            Add(command);
        }

        public UICommand Pop()
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return null; }
            // Null means either an empty queue or a closed one; the result alone does not tell
            // which.
            if (Count == 0) return null;
            UICommand result = this[0];
            RemoveAt(0);
            return result;
        }
    }
}
