/*
 * Reads the EXT_LANG section of a board file into a list of id/name pairs plus one version number.
 * ExternalLanguages.fromBrdFile is the only way to build that list. It walks the section entries,
 * turns each ID_ key into an ExternalLanguage, takes the first valid VER_ key as the version, and
 * empties the list when no version was accepted. Both classes follow the same close pattern: after
 * close, each read logs an error and returns an empty string or -1.
 */
using BoardPrg4.Biz.Utility;
using System;
using System.Text;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz {
    #region "Class ExternalLanguage"

    /// <summary>
    /// Holds one language as an id and a display name. Both are fixed at construction and reset to
    /// empty strings by close.
    /// </summary>
    public class ExternalLanguage : ICloseable {
        #region "Const"
        private const string ERR_OBJECT_CLOSED = "'ExternalLanguage' object already closed";
        #endregion

        #region "Attributes"
        private bool locClosing;
        private string locID;
        private string locLanguageName;
        #endregion

        #region "Constructor & close"
        public ExternalLanguage(string ID, string name) {
            locClosing = false;

            locID = ID;
            locLanguageName = name;
        }

        /// <summary>
        /// A second close only logs the error, since the fields are already cleared.
        /// </summary>
        public void close() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;

            locID = "";
            locLanguageName = "";
        }
        #endregion

        #region "Read attributes"
        public string ID {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }

                return locID;
            }
        }

        public string languageName {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }

                return locLanguageName;
            }
        }
        #endregion

        /// <summary>
        /// Both parts are trimmed, so id ' EN ' with name 'English' gives 'EN - English'.
        /// </summary>
        public override string ToString() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }

            StringBuilder returnValue = new StringBuilder();
            returnValue.Append(locID.Trim());
            returnValue.Append(" - ");
            returnValue.Append(locLanguageName.Trim());
            return returnValue.ToString();
        }
    }
    #endregion

    #region "Class ExternalLanguages"

    public class ExternalLanguages : ListWithClose<ExternalLanguage>, ICloseable {
        #region "Const"
        private const string ERR_OBJECT_CLOSED = "'ExternalLanguages' object already closed";
        #endregion

        #region "Attributes"
        private bool locClosing;
        /// <summary>
        /// -1 means no VER_ key was accepted, and fromBrdFile relies on this to detect a missing
        /// version.
        /// </summary>
        private int locVersion;
        #endregion

        #region "Constructor & close"
        /// <summary>
        /// Private, so instances come only from fromBrdFile.
        /// </summary>
        private ExternalLanguages() {
            locClosing = false;
            locVersion = -1;
        }
        #endregion

        #region Read attributes
        public int version {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return -1;
                }

                return locVersion;
            }
        }
        #endregion

        /// <summary>
        /// Shows only the version, which is '-1' when none was read.
        /// </summary>
        public override string ToString() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }

            return locVersion.ToString();
        }

        public static ExternalLanguages fromBrdFile(BrdFileManager brdFileManager, ErrorUtil errorMessages, Languages languages) {
            if (brdFileManager == null) {
                Logger.LogError("brdFileManager is null");
                return null;
            }

            ExternalLanguages returnValue = new ExternalLanguages();

            // A missing section is not an error here: the empty list is returned with version -1.
            BrdFileSection section = brdFileManager.getSection("EXT_LANG", false, errorMessages, languages);
            if (section == null)
                return returnValue;

            foreach (BrdFileEntry entry in section.Values) {
                string key = entry.key.Trim();
                // The prefix tests ignore case, but the id keeps the key's own case: key 'id_en'
                // with value 'English' yields id 'en' and name 'English'.
                if (key.ToUpper().StartsWith("ID_")) {
                    string ID = key.Substring(3).Trim();
                    returnValue.Add(new ExternalLanguage(ID, entry.value.Trim()));
                } else if (key.ToUpper().StartsWith("VER_")) {
                    // The version number comes from the key, not the value, so 'VER_3' sets
                    // version 3. A non-numeric suffix reports WrongKeyValue and skips the entry.
                    if (!NumberUtil.TryParse(key.Substring(4).Trim(), out int VER)) {
                        if (errorMessages != null)
                            errorMessages.Add(brdFileManager.formatError(languages, entry.row, "WrongKeyValue").Replace("%1", key).Replace("%2", "EXT_LANG").Replace("%3", entry.value));
                        continue;
                    }

                    // Only the first valid VER_ key counts; each later one reports WrongKeyVersion
                    // and is ignored.
                    if (returnValue.locVersion < 0)
                        returnValue.locVersion = VER;
                    else if (errorMessages != null)
                        errorMessages.Add(brdFileManager.formatError(languages, entry.row, "WrongKeyVersion").Replace("%1", key).Replace("%2", "EXT_LANG").Replace("%3", entry.value));
                }
            }

            // Without a version every language read is dropped, so callers get either a versioned
            // list or an empty one.
            if (returnValue.locVersion < 0)
                returnValue.Clear();
            return returnValue;
        }
    }
    #endregion
}
