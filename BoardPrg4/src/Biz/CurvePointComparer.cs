/*
 * Orders curve points by their original value, ignoring converted. A null point is logged and
 * sorts before any non-null point, and two nulls compare equal.
 */
using System;
using System.Collections.Generic;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz {
    public class CurvePointComparer : IComparer<CurvePoint> {
        #region Error messages
        private const string ERR_FIELD_NULL = "'%1' field is null";
        #endregion

        #region IComparer

        int IComparer<CurvePoint>.Compare(CurvePoint x, CurvePoint y) {
            if (x == null) { Logger.LogError(ERR_FIELD_NULL.Replace("%1", "X")); }
            if (y == null) { Logger.LogError(ERR_FIELD_NULL.Replace("%1", "Y")); }

            // Example: Compare(null, p) returns -1 and Compare(p, null) returns 1, so any null
            // points collect at the front of a sorted list.
            if (x == null) {
                if (y == null) {
                    return 0;
                }
                else {
                    return -1;
                }
            }
            else {
                if (y == null) {
                    return 1;
                }
            }

            return x.original.CompareTo(y.original);
        }

        #endregion
    }
}
