/*
 * Event data naming which ModifiedField changed; the value is fixed by the constructor and exposed
 * read-only through modifiedField.
 */
namespace BoardPrg4.Biz {
    using System;

    public class ParameterModifiedEventArgs : EventArgs {
        #region Constructors

        public ParameterModifiedEventArgs(ModifiedField field) {
            locField = field;
        }
        #endregion
        #region Properties

        public ModifiedField modifiedField {
            get {
                return locField;
            }
        }
        #endregion

        ModifiedField locField;
    }
}
