/*
 * Keeps up to 32 curve points sorted by original value. Its own Add, Clear and Sort replace the
 * list versions through new: Add re-sorts after each insert, and Clear closes every point it
 * removes. The IValue members reset the whole curve. The IManage members compare point by point
 * and copy by cloning, so each list owns separate point objects. After close, every member logs
 * and does nothing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz {
    public class CurvePoints : List<CurvePoint>, IValue, IManage<CurvePoints> {
        #region Public interface

        public CurvePoints() { locClosing = false; }

        /// <summary>
        /// Clear runs before the closed flag is set because the replacement Clear refuses to work
        /// once the list is closed. This order lets the points be closed and removed.
        /// </summary>
        public void close() {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }

            this.Clear();
            locClosing = true;
        }

        bool IValue.isDefault(DeviceConfiguration devConf) {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return false; }

            if (this.Count == 0) { return true; }
            return false;
        }

        void IValue.setToDefaultValue(DeviceConfiguration devConf) {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }

            this.Clear();
        }

        /// <summary>
        /// Empties the list and then adds 32 points at the maximum value, so the list ends up full.
        /// </summary>
        void IValue.setToMaximumValue(DeviceConfiguration devConf) {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }

            ((IValue)this).setToDefaultValue(devConf);

            for (int i = 0; i < MAX_POINTS; i++) {
                CurvePoint p = new CurvePoint();
                ((IValue)p).setToMaximumValue(devConf);
                this.Add(p);
            }
        }

        /// <summary>
        /// The minimum is an empty list, the same state as the default.
        /// </summary>
        void IValue.setToMinimunValue(DeviceConfiguration devConf) {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }

            ((IValue)this).setToDefaultValue(devConf);
        }

        void IValue.setToRandomValue(DeviceConfiguration devConf) {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }

            ((IValue)this).setToDefaultValue(devConf);

            // Next(32) returns 0 to 31, so the random curve is never full. Each point is added
            // through the sorting Add.
            int numPoints = new Random().Next(MAX_POINTS);
            for (int i = 0; i < numPoints; i++) {
                CurvePoint p = new CurvePoint();
                ((IValue)p).setToRandomValue(devConf);
                this.Add(p);
            }
        }

        /// <summary>
        /// Compares position by position, which matches the sorted order that Add keeps. Lists of
        /// different lengths are never equal.
        /// </summary>
        bool IManage<CurvePoints>.isEqualTo(CurvePoints item) {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return false; }

            if (item == null) { Logger.LogError(ERR_FIELD_NULL.Replace("%1", "item")); return false; }

            if (this.Count != item.Count) { return false; }
            for (int i = 0; i < this.Count; i++) {
                if (!((IManage<CurvePoint>)(this[i])).isEqualTo(item[i])) { return false; }
            }
            return true;
        }

        void IManage<CurvePoints>.copyTo(CurvePoints item) {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }

            if (item == null) { Logger.LogError(ERR_FIELD_NULL.Replace("%1", "item")); return; }

            // Clearing the target closes its old points. Cloned points are then added through the
            // target's sorting Add.
            item.Clear();
            for (int i = 0; i < this.Count; i++) {
                item.Add(((IManage<CurvePoint>)(this[i])).clone());
            }
        }

        CurvePoints IManage<CurvePoints>.clone() {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return null; }

            CurvePoints item = new CurvePoints();
            ((IManage<CurvePoints>)this).copyTo(item);
            return item;
        }

        /// <summary>
        /// Nothing is added, and 0 is returned, when the list is closed or already holds 32 points.
        /// Otherwise the point is appended and the list is re-sorted by original value. The return
        /// value is the point's index after sorting; for example, adding original 2 to [1, 3]
        /// returns 1.
        /// </summary>
        public new int Add(CurvePoint item) {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return 0; }

            if (this.Count >= MAX_POINTS) { Logger.LogError("Maximum number of points"); return 0; }
            base.Add(item);
            this.Sort();
            return this.IndexOf(item);
        }

        public new void Clear() {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }

            // Each point is closed before removal, so any other reference to a removed point sees
            // it as closed.
            for (int i = 0; i < this.Count; i++) { this[i].close(); }
            base.Clear();
        }

        public new void Sort() {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }

            base.Sort(curveComparer);
        }

        public override string ToString() {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; }

            return ToString(3, "", 3, "");
        }

        /// <summary>
        /// Joins each point's text between braces with no separator, for example "{[1.000 --&gt;
        /// 2.000][3.000 --&gt; 4.000]}". An empty list gives "{}".
        /// </summary>
        public string ToString(int originalDecimals, string originalUnit, int convertedDecimals, string convertedUnit) {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; }

            StringBuilder res = new StringBuilder("{");
            for (int i = 0; i < this.Count; i++) {
                CurvePoint p = this[i];
                res.Append(p.ToString(originalDecimals, originalUnit, convertedDecimals, convertedUnit));
            }
            res.Append("}");

            return res.ToString();
        }

        #endregion

        #region Private fields

        private bool locClosing;

        #endregion

        #region Constants

        public const int MAX_POINTS = 32;
        public static CurvePointComparer curveComparer = new CurvePointComparer();

        #endregion
        #region Error messages

        private const string ERR_OBJECT_CLOSED = "'CurvePoints' object already closed";
        private const string ERR_FIELD_NULL = "'%1' field is null";
        #endregion
    }
}
