/*
 * Holds one user-interface command: a type, an arbitrary parameter object and a silent flag, all
 * fixed at construction. After close the object is spent, so every getter logs an error and
 * returns a fallback instead of the stored value.
 */
using System;

using BoardPrg4.GenericBiz;

namespace BoardPrg4.UI
{
    public class UICommand
    {
        const string ERR_OBJECT_CLOSED = "'UICommand' object already closed";

        Boolean locClosing;
        UICommandType locType;
        Object locParameters;
        Boolean locSilent;

        public UICommand(UICommandType type, Object parameters = null, Boolean silent = false)
        {
            locClosing = false;
            locType = type;
            locParameters = parameters;
            locSilent = silent;
        }

        public void close()
        {
            // A second close only logs and changes nothing.
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }
            locClosing = true;
            // Drops the parameter reference, which no getter returns after this.
            locParameters = null;           
        }

        public UICommandType type
        {
            get
            {
                // A closed command reads as NOP, an empty string for parameters and false for
                // silent.
                if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return UICommandType.NOP; }
                else return locType;
            }
        }

        public Object parameters
        {
            get
            {
                if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; }
                else return locParameters;
            }
        }

        public Boolean silent
        {
            get
            {
                if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return false; }
                else return locSilent;
            }
        }
    }
}
