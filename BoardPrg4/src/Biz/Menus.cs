/*
 * A list of top-level menu nodes that passes calls on to each entry and walks menu trees through
 * each node's childs collection. The locClosing flag is set once by close, after which most
 * members log an error and return false, null or nothing. find searches depth-first for a
 * ParamMenu by internal index or by path. Leaves are counted and indexed in the same depth-first,
 * left-to-right order, so getNumberOfLeaves and getLeave agree on numbering. notifyModification
 * raises onModified for subscribers.
 */
namespace BoardPrg4.Biz {
    using System;
    using BoardPrg4.Biz.Utility;
    using BoardPrg4.GenericBiz;

    public class Menus : System.Collections.Generic.List<AMenu>, Ilocalized, IUiObject {
        /// <summary>
        /// Set by close and never reset, so a closed list cannot be closed again or reused.
        /// </summary>
        bool    locClosing;

        #region Events

        public delegate void MenuModifiedEventHandler(object sender, EventArgs e);
        public event MenuModifiedEventHandler    onModified;
        #endregion

        public Menus() : base() {
            locClosing     = false;
        }
        /// <summary>
        /// Each entry is closed before the list is emptied; a second call only logs an error.
        /// </summary>
        public void close() {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;
            for(var i=0; i<Count; i++) {
                this[i].close();
            }
            Clear();
        }
        #region Ilocalized events

        /// <summary>
        /// Explicit interface member, reachable only through an Ilocalized reference; each entry is
        /// cast to Ilocalized and updated in list order.
        /// </summary>
        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if(brdFileManager == null) {
                Logger.LogError("No brdFileManager");
                return;
            }
            if(languages == null) {
                Logger.LogError("No languages");
                return;
            }
            for(var i=0; i<Count; i++) {
                ((Ilocalized)(this[i])).onLanguageChange(brdFileManager, languages, errorMessages);
            }
        }
        /// <summary>
        /// The null-conditional invoke makes this a no-op when nothing is subscribed.
        /// </summary>
        public void notifyModification() {
            onModified?.Invoke(this, new EventArgs());
        }
        #endregion
        #region IEditableItem

        /// <summary>
        /// Stops at the first visible entry; an empty list gives false.
        /// </summary>
        public bool isVisible(bool connected) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            for(var i = 0; i < Count; i++) {
                if(this[i].isVisible(connected)) {
                    return true;
                }
            }
            return false;
        }
		/// <summary>
		/// Preorder search. Only entries whose runtime type is exactly ParamMenu are compared by
		/// internalIndex, so subclasses are not matched. A ParamMenu with a different index, or any
		/// other node, is searched through its childs, and the first hit found is returned.
		/// </summary>
		public AMenu find(int menuID) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }
            for(var i=0; i<Count; i++) { 
                if((this[i].GetType() == typeof(ParamMenu)) && (((ParamMenu)this[i]).internalIndex == menuID)) {
                    return this[i];
                } else if(this[i].childs != null) {
                    AMenu   subItem;
                    subItem = this[i].childs.find(menuID);
                    if(subItem != null) {
                        return subItem;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Same walk as the index search, but compares path with string.Equals, which is ordinal
        /// and case-sensitive, so "A/b" does not match "a/b".
        /// </summary>
        public AMenu find(string path) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }
            for(var i=0; i<Count; i++) { 
                if((this[i].GetType() == typeof(ParamMenu)) && (((ParamMenu)this[i]).path.Equals(path))) {
                    return this[i];
                } else if(this[i].childs != null) {
                    AMenu   subItem;
                    subItem = this[i].childs.find(path);
                    if(subItem != null) {
                        return subItem;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Sums the leaves of every top-level tree; for one root with children X and Y, where Y has
        /// one child Z, the count is 2 (X and Z).
        /// </summary>
        public int getNumberOfLeaves() {
            int     count = 0;
            for(var i=0; i<Count; i++) {
                countLeaves(this[i], ref count);
            }
            return count;
        }
        /// <summary>
        /// A node whose childs list is empty counts as one leaf; otherwise only its descendants are
        /// counted, never the node itself.
        /// </summary>
        static void countLeaves(AMenu menu, ref int count) {
            if(menu == null) {
                return;
            }
            if(menu.childs.Count == 0) {
                count++;
                return;
            }
            for(var i=0; i<menu.childs.Count; i++) {
                countLeaves(menu.childs[i], ref count);
            }
        }
        /// <summary>
        /// leaveIndex is zero-based and shared by reference across all trees. With leaves A, B, C
        /// and index 2, A lowers it to 1 and B to 0, so C is returned; an index past the last leaf
        /// gives null.
        /// </summary>
        public AMenu getLeave(int leaveIndex) {
            for(var i=0; i<Count; i++) {
                AMenu  curMenu = getInternalLeave(this[i], ref leaveIndex);
                if(curMenu != null) {
                    return curMenu;
                }
            }
            return null;
        }
        /// <summary>
        /// Each leaf passed over lowers the counter by one, and the leaf reached while the counter
        /// is 0 is the result.
        /// </summary>
        static AMenu getInternalLeave(AMenu menu, ref int leaveIndex) {
            if(menu == null) {
                return null;
            }
            if(menu.childs.Count == 0) {
                if(leaveIndex == 0) {
                    return menu;
                } else {
                    leaveIndex--;
                    return null;
                }
            }
            for(var i=0; i<menu.childs.Count; i++) {
                AMenu  curMenu = getInternalLeave(menu.childs[i], ref leaveIndex);
                if(curMenu != null) {
                    return curMenu;
                }
            }
            return null;
        }
        /// <summary>
        /// True as soon as any entry reports a change.
        /// </summary>
        public bool isDifferent() {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            for(var i=0; i<Count; i++) {
                if(this[i].isDifferent()) {
                    return true;
                }
            }
            return false;
        }
        #endregion
        #region IUiObject

        /// <summary>
        /// Supported only when the list holds at least one entry.
        /// </summary>
        bool IUiObject.isSupported() {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return (this.Count > 0);
        }
        /// <summary>
        /// Each entry is reset in list order.
        /// </summary>
        void IUiObject.setToDefaultValue(DeviceConfiguration devConf) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            for(var i=0; i<Count; i++) {
                this[i].setToDefaultValue(devConf);
            }
        }
        /// <summary>
        /// Each entry copies from the device in list order.
        /// </summary>
        void IUiObject.copyDeviceToEdit(DeviceConfiguration devConf) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            for(var i=0; i<Count; i++) {
                this[i].copyDeviceToEdit(devConf);
            }
        }
        #endregion

        const string ERR_OBJECT_CLOSED                  = "'Menus' object already closed";
    }
}
