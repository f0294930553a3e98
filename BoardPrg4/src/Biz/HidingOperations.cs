/*
 * Holds every hiding operation read from the HIDINGS section, with an unused placeholder at
 * position 0, and drives their evaluation. fromBrdFile parses each entry, then subscribes to every
 * operation so that any change surfaces as an onSomeHidingModifiedEventHandler event. finalCheck
 * must follow once parameters are loaded; it binds parameter operands and runs a first evaluate. A
 * static counter, shared by all lists, hands out the update indexes that mark evaluation passes.
 */
using BoardPrg4.Biz.Utility;
using System;
using System.Collections.Generic;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz {
    #region "Class HidingOperations"
    public class HidingOperations : ListWithClose<HidingOperation> {
        #region "Const"
        private const string ERR_OBJECT_CLOSED = "'HidingOperations' object already closed";
        #endregion

        //---------------------------------------------------------------------
        // UpdateIndex
        //---------------------------------------------------------------------
        private static int updateIndex;
        static HidingOperations() {
            updateIndex = 0;
        }

        /// <summary>
        /// Increments before returning, so the first index is 1, which differs from the 0 that a
        /// new operation starts with.
        /// </summary>
        public static int getNextUpdateIndex() {
            updateIndex += 1;
            return updateIndex;
        }

        #region "Events"
        public event Parameter.ParameterModifiedEventHandler onSomeHidingModifiedEventHandler;
        #endregion

        #region "Constructor & close"
        private HidingOperations () {
        }

        /// <summary>
        /// Unsubscribes from every operation before the base close runs.
        /// </summary>
        public new void close () {
            if (closing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            foreach (var item in this) {
                if (item != null)
                    item.onHidingModifiedEventHandler -= onSomeHidingModified;
            }

            base.close();
        }
        #endregion

        public static HidingOperations fromBrdFile (BrdFileManager brdFileManager, ErrorUtil errorMessages, Languages languages) {
            if (brdFileManager == null) {
                Logger.LogError("brdFileManager is null");
                return null;
            }

            HidingOperations returnValue = new HidingOperations();
            // first is not used
            returnValue.Add(new HidingOperation(1.0d));

            BrdFileSection section = brdFileManager.getSection("HIDINGS", false, errorMessages, languages);
            if (section == null)
                return returnValue;

            foreach (BrdFileEntry entry in section.Values) {
                HidingOperation.fromBrdFile(entry.key, brdFileManager, returnValue, errorMessages, languages);
            }

            // Subscribing after parsing also covers placeholder operations created by 'H.n'
            // references.
            foreach (var hiding in returnValue) {
                if (hiding != null)
                    hiding.onHidingModifiedEventHandler += returnValue.onSomeHidingModified;
            }

            return returnValue;
        }

        //---------------------------------------------------------------------
        // Event managers
        //---------------------------------------------------------------------
        private void onSomeHidingModified (object source, EventArgs e) {
            // Every operation change is reported as an editValue modification of the list itself.
            if (onSomeHidingModifiedEventHandler != null)
                onSomeHidingModifiedEventHandler(this, new ParameterModifiedEventArgs(ModifiedField.editValue));
        }

        /// <summary>
        /// Linear search where the first match wins. The placeholder answers index 0, and null
        /// items are logged and skipped.
        /// </summary>
        public HidingOperation findByUniqueIndex (int uniqueIndex) {
            if (closing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }

            foreach (var item in this) {
                if (item == null) {
                    Logger.LogError("item is null");
                    continue;
                } else if (item.uniqueIndex == uniqueIndex) {
                    return item;
                }
            }
            return null;
        }

        public void finalCheck (Parameters parameters, ErrorUtil errorMessages, Languages languages) {
            if (closing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // all hidings are final checked
            for (int i = 1; i < Count; i++) {
                // Starting at 1 skips the placeholder.
                this[i].finalCheck(this, parameters, errorMessages, languages);
            }
            // The first evaluation runs only after every operation has had its chance to bind its
            // operands.
            evaluate();
        }

        public void evaluate () {
            if (closing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // One stack serves all passes. Each top-level operation gets its own update index, so
            // visit marks from one pass do not cause operations to be skipped in the next.
            var stack = new Stack<HidingOperation>();
            for (int i = 1; i < Count; i++) {
                this[i].evaluate(getNextUpdateIndex(), stack);
            }
            stack.Clear();
            stack = null;
        }
    }

    #endregion
}
