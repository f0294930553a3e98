/*
 * Represents one entry of the STATUSES section: a code name 'ST_n', its numeric index n, localized
 * descriptions and a menu entry, exposed through IResource. fromBrdFile validates the key, then
 * runs the language-change handler to fill the descriptions before creating the Res_Menu from the
 * code name. updateResourceMenu later points that menu at this status and copies in the current
 * description. The enabled flag is plain state that stays false until set.
 */
using BoardPrg4.GenericBiz;
using System;
using BoardPrg4.Biz.Utility;
namespace BoardPrg4.Biz {
    #region "Class InternalStatus"
    public class InternalStatus : IResource, Ilocalized {
        #region "Attributes"
        private bool locClosing;
        private string locCodeName;
        private string locLocalizedDescription;
        private string locResourceDescription;
        private string locResourceShortDescription;
        private int locInternalIndex;
        private Res_Menu locResourceMenu;
        private bool locEnabled;
        #endregion

        #region "Const"
        private const string ERR_OBJECT_CLOSED = "'InternalStatus' object already closed";
        #endregion

        #region "Constructor & close"
        /// <summary>
        /// Private, so instances are built only by fromBrdFile.
        /// </summary>
        private InternalStatus () {
            locClosing = false;

            locCodeName = "";
            locLocalizedDescription = "";
            locResourceDescription = "";
            locResourceShortDescription = "";
            locInternalIndex = 0;
            locResourceMenu = null;
            locEnabled = false;
        }

        /// <summary>
        /// Closes the owned menu and clears the texts; later reads log an error and return
        /// defaults.
        /// </summary>
        public void close () {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;

            locResourceMenu.close();
            locResourceMenu = null;

            locCodeName = null;
            locLocalizedDescription = null;
            locResourceDescription = null;
            locResourceShortDescription = null;
        }
        #endregion

        #region "Read attributes"
        public string codeName {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }

                return locCodeName;
            }
        }

        public string localizedDescription {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }

                return locLocalizedDescription;
            }
        }

        public int internalIndex {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }

                return locInternalIndex;
            }
        }

        /// <summary>
        /// The same flag that IResource.isEnabled reports.
        /// </summary>
        public bool isEnabled {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return false;
                }

                return locEnabled;
            }
            set {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }

                locEnabled = value;
            }
        }
        #endregion

        public static InternalStatus fromBrdFile (string key, BrdFileManager brdFileManager, ErrorUtil errorMessages, Languages languages) {
            if (brdFileManager == null) {
                Logger.LogError("brdFileManager is null");
                return null;
            }
            if (key == null) {
                Logger.LogError("Key is null");
                return null;
            }

            // The key is used as given here, not upper-cased, so the 'ST_' test below is
            // case-sensitive.
            BrdFileEntry entry = brdFileManager.getEntry("STATUSES", key, true, errorMessages, languages);
            if (entry == null)
                return null;

            string encoded = entry.value;
            string error = "";
            try {
                error = brdFileManager.formatError(languages, entry.row, "WrongKeyValue").Replace("%1", entry.key).Replace("%2", "STATUSES").Replace("%3", StringUtil.notNull(encoded));
            } catch (Exception) {
            }
            // The value is only checked to be non-null and shown in the error text; nothing else
            // is read from it.
            if (encoded == null) {
                if (errorMessages != null)
                    errorMessages.Add(error);
                return null;
            }

            InternalStatus returnValue = new InternalStatus();
            returnValue.locCodeName = key;
            if (!key.StartsWith("ST_")) {
                if (errorMessages != null)
                    errorMessages.Add(error);
                return null;
            }
            // The index is the text after 'ST_', so 'ST_12' gives 12. A non-numeric suffix rejects
            // the entry.
            if (!NumberUtil.TryParse(key.Substring("ST_".Length), out returnValue.locInternalIndex)) {
                if (errorMessages != null)
                    errorMessages.Add(error);
                return null;
            }

            ((Ilocalized)returnValue).onLanguageChange(brdFileManager, languages, errorMessages);
            // The menu is built from the code name once the descriptions are filled; its
            // description is set later by updateResourceMenu.
            returnValue.locResourceMenu = new Res_Menu(returnValue.codeName, brdFileManager, errorMessages, languages);
            return returnValue;
        }

        /// <summary>
        /// Refreshes the owned menu on each call, so after a language change the menu picks up the
        /// new description.
        /// </summary>
        public Res_Menu updateResourceMenu () {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }

            locResourceMenu.underlyingItem = this;
            locResourceMenu.localizedDescription = ((IResource)this).description();

            return locResourceMenu;
        }

        /// <summary>
        /// Returns the long, column-padded description.
        /// </summary>
        public override string ToString () {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }

            return locResourceDescription;
        }

        //---------------------------------------------------------------------
        // Interface Ilocalized implementation
        //---------------------------------------------------------------------
        void Ilocalized.onLanguageChange (BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (brdFileManager == null) {
                Logger.LogError("No brdFileManager");
                return;
            }
            if (languages == null) {
                Logger.LogError("No brdFileManager");
                return;
            }

            // The localized text is looked up by the code name, and both descriptions below are
            // rebuilt from it on every call.
            locLocalizedDescription = brdFileManager.getMessage(languages, locCodeName, false, errorMessages);

            // The long form puts the code name in a fixed 28-character column: at most 27
            // characters of the name, then spaces. For example, 'ST_5' is followed by 24 spaces
            // and then the text.
            string desc = locCodeName;
            if (desc.Length > 27)
                desc = desc.Substring(0, 27);
            desc = desc.PadRight(28);
            desc += locLocalizedDescription;
            locResourceDescription = desc;

            // The short form keeps the full code name, as in 'ST_5 - text'.
            desc = locCodeName;
            desc += " - ";
            desc += locLocalizedDescription;
            locResourceShortDescription = desc;
        }

        //---------------------------------------------------------------------
        // Interface IResource implementation
        //---------------------------------------------------------------------
        string IResource.description () {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }

            return locResourceDescription;
        }

        string IResource.shortDescription () {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }

            return locResourceShortDescription;
        }

        bool IResource.isEnabled () {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            return locEnabled;
        }

        string IResource.codeName () {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }

            return locCodeName;
        }

        int IResource.numericCode () {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return 0;
            }

            // Combines the status index with the fixed 0x01800 base: index 12 gives 0x180C. An
            // index of 0x800 or more shares bits with the base.
            return 0x01800 | internalIndex;
        }
    }
    #endregion
}
