/*
 * Orders ExtFile entries by their ToString text, placing null entries before any non-null one.
 */
using System.Collections.Generic;

namespace BoardPrg4.Biz
{
	public class ExtFileComparer : IComparer<ExtFile>
	{
		int IComparer<ExtFile>.Compare(ExtFile x, ExtFile y)
		{
			if (x == null)
			{
				if (y == null)
					return 0;
				else
					return -1;
			}

			if (y == null)
				return 1;

			return x.ToString().CompareTo(y.ToString());
		}
	}

}
