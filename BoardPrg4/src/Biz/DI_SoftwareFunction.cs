/*
 * Represents one entry of the DI_SW_FUNCTIONS section of a board file. fromBrdFile looks the entry
 * up by key, splits its value into a category and a generic-alarm flag, and fetches a localized
 * description keyed by the code name through the Ilocalized hook. The same hook lets a language
 * switch refresh the description without reparsing the entry. After close the string fields are
 * released, and the getters log an error and return an empty string or false instead of the data.
 */
using System;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz
{
    public class DI_SoftwareFunction : Ilocalized
    {
        /**********************************************************************/
        // ------------------------------------------------------
        // var
        private bool locClosing = false;

        private string locCodeName = "";
        private string locLocalizedDescription = "";
        private string locCategory = "";
        private bool locIsGenericAlarm = false;

        /**********************************************************************/
        // ------------------------------------------------------
        // const
        
        private const string ERR_OBJECT_CLOSED  = "'DI_SoftwareFunction' object already closed";

        // -------------------------------------------
        public DI_SoftwareFunction()
        {
            locClosing = false;
        }

        // -------------------------------------------
        public void close()
        {
            // A second close only logs. The flag is set before the fields are nulled, so the
            // getters stop reading them.
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; } locClosing = true;

            locCodeName = null;
            locLocalizedDescription = null;
            locCategory = null;
        }

        // -------------------------------------------
        public string codeName
        {
            get {
                if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; }
                return locCodeName;
            }
        }

        // -------------------------------------------
        public string localizedDescription
        {
            get {
                if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; }
                return locLocalizedDescription;
            }
        }

        // -------------------------------------------
        public string category
        {
            get {
                if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; }
                return locCategory;
            }
        }

        // -------------------------------------------
        public bool isGenericAlarm
        {
            get {
                if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return false; }
                return locIsGenericAlarm;
            }
        }

        // -------------------------------------------
        public static DI_SoftwareFunction fromBrdFile(string key, BrdFileManager brdFileManager, ErrorUtil errorMessages, Languages languages)
        {
            if (brdFileManager == null)
            {
                Logger.LogError("brdFileManager is null");
                return null;
            }
            if (key == null)
            {
                Logger.LogError("Key is null");
                return null;
            }

            // Looks this key up in the DI_SW_FUNCTIONS section. A null entry ends parsing, and no
            // further message is added here.
            BrdFileEntry entry = brdFileManager.getEntry("DI_SW_FUNCTIONS", key, true, errorMessages, languages);
            if (entry == null)
                return null;

            string strValue = entry.value;
            string errValue = "";

            // The error text is prepared before any check so that every rejection below reports
            // the same message. If formatting throws, errValue stays empty and that empty text is
            // what gets added.
            try {   // La stringa di errore potrebbe contenere le tre marche "%1", "%2" e "%3" ...
                errValue = brdFileManager.formatError(languages, entry.row, "WrongKeyValue")
                    .Replace("%1", entry.key)
                    .Replace("%2", "DI_SW_FUNCTIONS")
                    .Replace("%3", strValue.notNull());       // Entry non riconosciuta ... visualizzo la stringa come non riconosciuta ...
            } catch (Exception) { }

            if (strValue == null)
            {
                if (errorMessages != null)
                    errorMessages.Add(errValue);
                return null;
            }

            // Expects at least 'category,flag'. For example, 'ALARMS, 1' splits into 'ALARMS' and
            // ' 1'; any fields after the second are ignored.
            string[] splitStrValue = strValue.Split(new char[] { ',' });
            if (splitStrValue.Length < 2)
            {
                if (errorMessages!=null)
                    errorMessages.Add(errValue);
                return null;
            }

            DI_SoftwareFunction obj = new DI_SoftwareFunction();
            // The code name must be set before the language hook runs, because the description is
            // looked up under this name.
            obj.locCodeName = key.Trim();
            ((Ilocalized)obj).onLanguageChange(brdFileManager, languages, errorMessages);
            obj.locCategory = splitStrValue[0].Trim();

            // The second field is parsed straight into the generic-alarm field. If it cannot be
            // parsed, the half-built object is dropped and null is returned.
            if (!NumberUtil.TryParse(splitStrValue[1].Trim(), out obj.locIsGenericAlarm))
            {
                if (errorMessages != null)
                    errorMessages.Add(errValue);
                return null;
            }

            return obj;
        }

        // -------------------------------------------
        public override string ToString()
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; }
            return locCodeName;
        }

        // -------------------------------------------
        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }

            if (brdFileManager == null)
            {
                Logger.LogError("No brdFileManager");
                return;
            }
            if (languages == null)
            {
                Logger.LogError("No brdFileManager");
                return;
            }

            // Replaces the description with the message found under the code name for the given
            // languages. This runs both during parsing and on later language changes.
            locLocalizedDescription = brdFileManager.getMessage(languages, locCodeName, true, errorMessages);
        }
    }
}
