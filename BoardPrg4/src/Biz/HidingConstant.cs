/*
 * Wraps a fixed number so it can act as an operand of a hiding operation, alongside parameters and
 * other operations. The value is read through getValue. The modified event is raised only from the
 * constantValue setter, and only when the stored value actually changes, so subscribers
 * re-evaluate just on a real change.
 */
using BoardPrg4.Biz.Utility;
using System;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz {
    #region "Class HidingConstant"
    public class HidingConstant : IHidingOperand {
        #region "Attributes"
        private bool locClosing;
        private double locValue;
        #endregion

        #region "Const"
        private const string ERR_OBJECT_CLOSED = "'HidingConstant' object already closed";
        #endregion

        #region "Constructor & close"
        public HidingConstant(double value) {
            locClosing = false;

            locValue = value;
        }

        /// <summary>
        /// Closing zeroes the value, and getValue then logs an error and returns 0.
        /// </summary>
        public void close() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;

            locValue = 0;
        }
        #endregion

        #region "Read attributes"
        private double constantValue {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }

                return locValue;
            }
            set {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }

                // Equal assignments return early, so no event fires and listeners do not
                // re-evaluate needlessly.
                if (locValue == value)
                    return;

                locValue = value;
                if (onHidingModifiedEventHandler != null)
                    onHidingModifiedEventHandler(this, new EventArgs());
            }
        }
        #endregion

        //---------------------------------------------------------------------
        // Interface IHidingOperand implementation
        //---------------------------------------------------------------------
        public double getValue() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return 0;
            }

            return locValue;
        }

        //---------------------------------------------------------------------
        // Interface IHidingOperand events
        //---------------------------------------------------------------------
        public event System.EventHandler onHidingModifiedEventHandler;
    }
    #endregion
}
