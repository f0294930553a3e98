/*
 * Stores one curve point as a pair of float values, original and converted, each clamped to a
 * fixed range and rounded to a multiple of 1/256 when set through its properties. The IValue and
 * IManage members reset, compare, copy and clone the pair. After close, every member logs an error
 * and returns a neutral result (0, false, null or an empty string). CurvePointComparer sorts
 * points by their original value, and CurvePoints keeps a sorted list of them.
 */
using System;
using System.Text;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz {
    public class CurvePoint : IValue, IManage<CurvePoint> {

        #region Public interface

        public CurvePoint() { realCtor(); }

        /// <summary>
        /// Starts open, with both values at 0.
        /// </summary>
        private void realCtor() {
            locClosing = false;
            locOriginal = DEF_VALUE;
            locConverted = DEF_VALUE;
        }

        public void close() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            locClosing = true;
        }

        void IValue.setToDefaultValue(DeviceConfiguration devConf) {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }

            locOriginal = DEF_VALUE;
            locConverted = DEF_VALUE;
        }

        void IValue.setToMinimunValue(DeviceConfiguration devConf) {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }

            locOriginal = MIN_VALUE;
            locConverted = MIN_VALUE;
        }

        void IValue.setToMaximumValue(DeviceConfiguration devConf) {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }

            locOriginal = MAX_VALUE;
            locConverted = MAX_VALUE;
        }

        /// <summary>
        /// Writes the fields directly, so the setters' 1/256 rounding is skipped. The int cast
        /// truncates toward zero, so both values are whole numbers in the range. The two values
        /// come from separate draws, and all instances share one static generator.
        /// </summary>
        void IValue.setToRandomValue(DeviceConfiguration devConf) {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }

            locOriginal = (int)((random.NextDouble() * (MAX_VALUE - MIN_VALUE)) + MIN_VALUE);
            locConverted = (int)((random.NextDouble() * (MAX_VALUE - MIN_VALUE)) + MIN_VALUE);
        }

        bool IValue.isDefault(DeviceConfiguration devConf) {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return false; }

            if (locOriginal != DEF_VALUE) { return false; }
            if (locConverted != DEF_VALUE) { return false; }
            return true;
        }

        /// <summary>
        /// Uses exact float equality on both fields, so 1.0 and 1.00390625 (1 + 1/256) are not
        /// equal.
        /// </summary>
        bool IManage<CurvePoint>.isEqualTo(CurvePoint item) {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return false; }

            if (item == null) { Logger.LogError(ERR_FIELD_NULL.Replace("%1", "item")); return false; }

            if (locOriginal != item.locOriginal) { return false; }
            if (locConverted != item.locConverted) { return false; }

            return true;
        }

        /// <summary>
        /// Overwrites the target's private fields with no range check and no check that the target
        /// is still open.
        /// </summary>
        void IManage<CurvePoint>.copyTo(CurvePoint item) {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }

            if (item == null) { Logger.LogError(ERR_FIELD_NULL.Replace("%1", "item")); return; }

            item.locOriginal = locOriginal;
            item.locConverted = locConverted;
        }

        CurvePoint IManage<CurvePoint>.clone() {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return null; }

            CurvePoint item = new CurvePoint();
            item.locOriginal = locOriginal;
            item.locConverted = locConverted;

            return item;
        }

        /// <summary>
        /// A value outside the range is logged and clamped to the nearest limit. It is then snapped
        /// to the nearest multiple of 1/256. For example, 1.3 * 256 = 332.8 rounds to 333, which
        /// stores 333/256 = 1.30078125.
        /// </summary>
        public float original {
            get { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return DEF_VALUE; } return locOriginal; }
            set { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }

                if (value < MIN_VALUE) { Logger.LogError("wrong original value"); value = MIN_VALUE; }
                if (value > MAX_VALUE) { Logger.LogError("wrong original value"); value = MAX_VALUE; }

                float result = (float)Math.Round(value * 256.0f) / 256.0f;
                locOriginal = result;
            }
        }

        public float converted {
            get { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return DEF_VALUE; } return locConverted; }
            set {
                if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }

                if (value < MIN_VALUE) { Logger.LogError("wrong converted value"); value = MIN_VALUE; }
                if (value > MAX_VALUE) { Logger.LogError("wrong converted value"); value = MAX_VALUE; }

                // Rounds the same way as original but in separate steps. Math.Round sends a
                // halfway value to the even neighbour, so 0.5/256 becomes 0.5, rounds to 0, and
                // stores 0.
                float result = (float)(value * 256.0f);
                result = (float)Math.Round(result);
                result /= 256.0f;

                locConverted = result;
            }
        }
        
        public override string ToString() {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; }

            return ToString(3, "", 3, "");
        }

        /// <summary>
        /// Each pattern starts as "######0" so the integer part always shows at least one digit.
        /// When the decimal count is above 0, a point and that many zeros are added; otherwise the
        /// value is rounded to a whole number. Null or blank units are left out. For example, 1.5
        /// bar and 21.75 psi with 3 decimals give "[1.500 bar --&gt; 21.750 psi]". The number
        /// formats use the current culture.
        /// </summary>
        public string ToString(int originalDecimals, string originalUnit, int convertedDecimals, string convertedUnit) {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; }

            originalUnit = Biz.Utility.StringUtil.notNull(originalUnit).Trim();
            convertedUnit = Biz.Utility.StringUtil.notNull(convertedUnit).Trim();

            StringBuilder origDigits = new StringBuilder("######0");
            if (originalDecimals > 0) {
                origDigits.Append(".");
                origDigits.Append(new string('0', originalDecimals));
            }

            StringBuilder convDigits = new StringBuilder("######0");
            if (convertedDecimals > 0) {
                convDigits.Append(".");
                convDigits.Append(new string('0', convertedDecimals));
            }

            StringBuilder res = new StringBuilder("[");
            res.Append(locOriginal.ToString(origDigits.ToString()));
            if (originalUnit.Length != 0) {
                res.Append(" ");
                res.Append(originalUnit);
            }
            res.Append(" --> ");
            res.Append(locConverted.ToString(convDigits.ToString()));
            if (convertedUnit.Length != 0) {
                res.Append(" ");
                res.Append(convertedUnit);
            }
            res.Append("]");

            return res.ToString();
        }

        #endregion

        #region Private fields

        private bool locClosing;

        private float locOriginal;
        private float locConverted;

        #endregion

        #region Constants

        private const float DEF_VALUE = 0.0f;
        /// <summary>
        /// The range spans -8388608 to 8388607, and the property setters and setToRandomValue keep
        /// values inside it.
        /// </summary>
        private const float MIN_VALUE = -8388608.0f;
        private const float MAX_VALUE = 8388607.0f;

        private static Random random = new Random();
        #endregion

    #region Error messages

        private const string ERR_OBJECT_CLOSED = "'CurvePoint' object already closed";
        private const string ERR_FIELD_NULL = "'%1' field is null";
        #endregion
    }
}
