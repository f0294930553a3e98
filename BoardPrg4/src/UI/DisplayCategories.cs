/*
 * Keeps the UI's display categories as a list and offers a one-time close that closes every entry
 * and empties the list. It also offers linear lookups by numeric index or by tag, with the integer
 * constants naming the known indexes.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using BoardPrg4.Biz;
using BoardPrg4.GenericBiz;


namespace BoardPrg4.UI {
	public class DisplayCategories : List<DisplayCategory> {
		public const int PARAMETERS = 0;
		public const int IO = 1;
		public const int ALTCONFIG = 2;
		public const int TIMERS = 3;
		public const int CALENDARS = 4;
		public const int LOGS = 5;
		public const int PLC = 6;
		public const int COUNTERS = 99;

		////////////
		//// Closing
		private bool locClosing;
		private const string ERR_OBJECT_CLOSED = "'DisplayCategories' object already closed";
		////////////////
		//// Construction
		public DisplayCategories() {
			locClosing = false;
		}
		////////////
		//// Closing
		public void close() {
			// A second call only logs an error. The first call closes each entry before Clear, so
			// no entry is dropped without being closed.
			if(locClosing) {
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			locClosing = true;
			foreach(DisplayCategory dc in this) {
				dc.close();
			}
			Clear();
		}
		///////////
		//// Search
		public DisplayCategory Find(int index) {
			// Returns the first entry with a matching index, or null; entries with the same index
			// after it are never found.
			foreach(DisplayCategory dc in this) {
				if(dc.index == index) {
					return dc;
				}
			}
			return null;
		}
		/// <summary>
		/// Tag matching is exact and case-sensitive; after close the list is empty, so both lookups
		/// return null.
		/// </summary>
		public DisplayCategory Find(string tag) {
			foreach(DisplayCategory dc in this) {
				if(dc.tag.Equals(tag)) {
					return dc;
				}
			}
			return null;
		}
	}
}
