/*
 * Combines data read/write results and records a single value difference as a description with its
 * current and new text.
 */
using BoardPrg4.GenericBiz;

//-------------------------------------------------------------------------------------------------
namespace BoardPrg4.Biz {
    class DataReadWrite {
        //---------------------------------------------------------------------
        public static IDataReadWriteResult join(IDataReadWriteResult original, IDataReadWriteResult newOne) {
            // Any result other than ok replaces the running result. Folding ok, A, ok gives A;
            // folding ok, A, B gives B, the last non-ok result.
            if(newOne != IDataReadWriteResult.ok) {
                original = newOne;
            }
            return original;
        }
    }

    //-------------------------------------------------------------------------------------------------
    public class DataReadWriteDifference : ICloseable {
        private const string ERR_OBJECT_CLOSED = "'DataReadWriteDifference' object already closed";

        private bool locClosing;
        private string locDescription;
        private string locCurrentValue;
        private string locNewValue;
        //---------------------------------------------------------------------
        public DataReadWriteDifference(string description, string currentValue, string newValue) {
            locClosing = false;

            locDescription = description;
            locCurrentValue = currentValue;
            locNewValue = newValue;
        }
        public void close() {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;

            // References are dropped; a second close() only logs an error.
            locDescription = null;
            locCurrentValue = null;
            locNewValue = null;
        }
        public string description {
            get {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locDescription;
            }
        }
        public string currentValue {
            get {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locCurrentValue;
            }
        }
        public string newValue {
            get {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locNewValue;
            }
        }
    }
}
