/*
 * Orders parameters by menuIndex, then by codeName passed through StringUtil.notNull; a null
 * parameter sorts before any non-null one, and two nulls are equal.
 */
namespace BoardPrg4.Biz {
    using System.Collections.Generic;
    using Utility;

    public class ParameterComparer : IComparer<Parameter> {
		#region IComparer

		public int Compare(Parameter x, Parameter y) {
			if (x == null) {
				if (y == null) {
					return 0;
				}
				return -1;
			} else {
				if (y == null) {
					return 1;
				}
				if (x.menuIndex != y.menuIndex) {
					return x.menuIndex.CompareTo(y.menuIndex);
				}
				return StringUtil.notNull(x.codeName).CompareTo(StringUtil.notNull(y.codeName));
			}
		}
		#endregion
	}
}
