/*
 * Holds one key/value line read from a board file together with its row number. Every accessor is
 * guarded by a closed flag, so use after close() logs an error and returns a neutral value (0, ""
 * or the error text) instead of the stored data.
 */
using System.Windows.Forms;
using BoardPrg4.Biz;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz {
    public class BrdFileEntry {
        private int locRow;
        private string locKey;
        private string locValue;
        private bool locClosing;
        private const string ERR_OBJECT_CLOSED = "'BrdFileEntry' object already closed";
        /// <summary>
        /// row is stored as given and is used in ToString and, elsewhere, in error messages; key
        /// and item are stored without checks, so either may be null.
        /// </summary>
        public BrdFileEntry(int row, string key, string item) {
            locClosing = false;
            locRow = row;
            locKey = key;
            locValue = item;
        }
        /// <summary>
        /// A second call only logs and returns. The row field keeps its value after close, but the
        /// row getter returns 0 once closed.
        /// </summary>
        public void close() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;
            locKey = null;
            locValue = null;
        }
        public int row {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locRow;
            }
        }
        public string key {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locKey;
            }
        }
        public string value {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locValue;
            }
            set {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }
                locValue = value;
            }
        }
        /// <summary>
        /// The row is zero-padded to five digits: row 42, key "Speed" and value "10" give
        /// "00042:Speed=10". A row above 99999 prints in full.
        /// </summary>
        public override string ToString() {
            if (locClosing) {
                string res = ERR_OBJECT_CLOSED;
                Logger.LogError(res);
                return res;
            }
            return locRow.ToString("00000") + ":" + locKey + "=" + locValue;
        }
    }
}
