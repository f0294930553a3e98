/*
 * Pairs a BitsParameter with the index of one of its bits. After close(), every accessor logs an
 * error and returns null or 0 instead of the stored value, and setters are ignored.
 */
using System.Windows.Forms;

using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz
{
    public class BitParameter
    {
        private bool locClosing;
        private BitsParameter locParam;
        private int locBitIndex;

        const string ERR_OBJECT_CLOSED = "'BitParameter' object already closed";

        public BitParameter()
        {
            locClosing = false;
            locParam = null;
            locBitIndex = 0;
        }

        public void close()
        {
            // A second close() is only logged. Closing releases the BitsParameter reference but
            // keeps the stored index, which the getter then hides by returning 0.
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }
            locClosing = true;
            locParam = null;
        }

        public BitsParameter param
        {
            get
            {
                if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return null; }
                return locParam;
            }
            set
            {
                if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }
                locParam = value;
            }
        }

        public int bitIndex
        {
            get
            {
                if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return 0; }
                return locBitIndex;
            }
            set
            {
                if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }
                locBitIndex = value;
            }
        }
    }
}
