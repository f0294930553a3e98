/*
 * A menu node backed by one resource item. On language changes it takes its localized description
 * from that item. It is visible only while the item exists and reports isEnabled, and it never
 * reports a modification. Accessors log an error and return null or nothing once the object is
 * closed.
 */
namespace BoardPrg4.Biz {
    using System;
    using BoardPrg4.Biz.Utility;
    using BoardPrg4.GenericBiz;

    public class Res_Menu : AMenu {
        IResource                   locUnderlyingItem;

        public IResource underlyingItem  {
            get {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locUnderlyingItem;
            }
            set {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }
                locUnderlyingItem = value; 
            }
        }

        #region Constructors
        /// <summary>
        /// The key is trimmed. The item is still null when onLanguageChange runs here, so the
        /// description comes from the item only on a later language change.
        /// </summary>
        public Res_Menu(string key, BrdFileManager brdFileManager, ErrorUtil errorMessages, Languages languages) {
            locCodeName        = key.Trim();
            locUnderlyingItem  = null;
            onLanguageChange(brdFileManager, languages, errorMessages);
        }
        /// <summary>
        /// The item reference is dropped only when base.close() returns true.
        /// </summary>
        public override bool close() {
            if(!base.close()) {
                return false;
            }
            locUnderlyingItem   = null;
            return true;
        }
        #endregion
        #region Methods

        /// <summary>
        /// Always false, whatever the state of the underlying item.
        /// </summary>
        public override bool isDifferent() {
            return false;
        }
        #endregion
        #region Ilocalized

        /// <summary>
        /// brdFileManager and languages must be non-null, or the description and base update are
        /// skipped and only an error is logged.
        /// </summary>
        public override void onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if(brdFileManager == null) {
                Logger.LogError(string.Concat("No ", nameof(brdFileManager)));
                return;
            }
            if(languages == null) {
                Logger.LogError(string.Concat("No ", nameof(languages)));
                return;
            }
            if(locUnderlyingItem != null) {
                this.locLocalizedDescription = locUnderlyingItem.description();
            }
            base.onLanguageChange(brdFileManager, languages, errorMessages);
        }
        #endregion
        #region IEditableItem

        /// <summary>
        /// Visibility depends only on the item's isEnabled result; the base visibility check is not
        /// consulted, and a missing item means hidden.
        /// </summary>
        public override bool isVisible(bool connected) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            if(underlyingItem == null) {
                return false;
            }
            return underlyingItem.isEnabled();
        }
        #endregion

        /// <summary>
        /// Message logged by every closed-object guard in this class.
        /// </summary>
        const string ERR_OBJECT_CLOSED                  = "'Res_Menu' object already closed";
    }
}
