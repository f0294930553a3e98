/*
 * Walks a menu tree depth-first for printing and keeps the layout counters a page handler needs.
 * PrintObject owns the fonts, line height, page, line and category counters, the cursor for the
 * menu being printed, and a PrintObjectMenus stack holding cursors for that menu's ancestors. A
 * print run calls onBeginPrint once, newCategory to start a tree, onBeginPage and onBeginLine
 * while drawing, and nextMenu to step on until currentPrintingMenu is null. All three classes
 * follow one closing rule: after close, members log an error and return null, zero or nothing.
 */
namespace BoardPrg4.UI {
    using BoardPrg4.Biz;
    using BoardPrg4.GenericBiz;
    using BoardPrg4.Properties;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Security.AccessControl;
    using System.Windows.Forms;

    /// <summary>
    /// Cursor over one menu: the child visited last, plus a phase number and an index within that
    /// phase that the printing code can set and read.
    /// </summary>
    public class PrintObjectMenu {
        private bool locClosing;
        private AMenu locMenu;
        private int locMenuPhase;
        private int locMenuPhaseIndex;
        private int locChildIndex;
        private const string ERR_OBJECT_CLOSED = "'PrintObjectMenu' object already closed";

        public PrintObjectMenu(AMenu menu) {
            locClosing = false;
            locMenu = menu;
            locMenuPhase = 0;
            locMenuPhaseIndex = 0;
            // -1 means no child has been visited yet; the first nextMenu raises it to 0, the first
            // child.
            locChildIndex = -1;
        }
        /// <summary>
        /// After close the cursor drops its menu reference; a second call only logs.
        /// </summary>
        public void close() {
            if (locClosing) {
                Logger.LogError("'PrintObjectMenu' object already closed");
                return;
            }
            locClosing = true;
            locMenu = null;
        }

        public AMenu menu {
            get {
                if (locClosing) {
                    Logger.LogError("'PrintObjectMenu' object already closed");
                    return null;
                }
                return locMenu;
            }
        }

        public int menuPhase {
            get {
                if (locClosing) {
                    Logger.LogError("'PrintObjectMenu' object already closed");
                    return 0;
                }
                return locMenuPhase;
            }
            // Moving to another phase restarts its index: phase 1 at index 5, set to phase 2,
            // gives index 0. The reset goes through the property, so the closed check runs again.
            set {
                if (locClosing) {
                    Logger.LogError("'PrintObjectMenu' object already closed");
                    return;
                }
                locMenuPhase = value;
                menuPhaseIndex = 0;
            }
        }
        public int menuPhaseIndex {
            get {
                if (locClosing) {
                    Logger.LogError("'PrintObjectMenu' object already closed");
                    return 0;
                }
                return locMenuPhaseIndex;
            }
            set {
                if (locClosing) {
                    Logger.LogError("'PrintObjectMenu' object already closed");
                    return;
                }
                locMenuPhaseIndex = value;
            }
        }
        public int childIndex {
            get {
                if (locClosing) {
                    Logger.LogError("'PrintObjectMenu' object already closed");
                    return 0;
                }
                return locChildIndex;
            }
            set {
                if (locClosing) {
                    Logger.LogError("'PrintObjectMenu' object already closed");
                    return;
                }
                locChildIndex = value;
            }
        }
    }

    /// <summary>
    /// Stack of cursors for the ancestors of the current menu; clearing it closes every entry.
    /// </summary>
    public class PrintObjectMenus : List<PrintObjectMenu> {
        private bool locClosing;
        private const string ERR_OBJECT_CLOSED = "'PrintObjectMenus' object already closed";

        public PrintObjectMenus() {
            locClosing = false;
        }
        /// <summary>
        /// Clear runs before the flag is set, because Clear refuses to run once the object is
        /// closed.
        /// </summary>
        public void close() {
            if (locClosing) {
                Logger.LogError("'PrintObjectMenus' object already closed");
                return;
            }
            Clear();
            locClosing = true;
        }

        /// <summary>
        /// Hides List.Clear with new instead of overriding it. The closing loop therefore runs only
        /// through a PrintObjectMenus reference; through a List&lt;PrintObjectMenu&gt; reference
        /// the list empties without closing entries. Entries taken out with RemoveAt are not closed
        /// either.
        /// </summary>
        public new void Clear() {
            if (locClosing) {
                Logger.LogError("'PrintObjectMenus' object already closed");
                return;
            }
            foreach (var item in this) {
                item.close();
            }
            base.Clear();
        }
    }

    public class PrintObject {
        private bool locClosing;

        private Languages locLanguages;
        private Font locBaseFont;
        private Font locBoldFont;
        private float locLineHeight;
        private int locLinesPerPage;

        private int locCategoryIndex;
        private int locPageIndex;
        private int locLineIndex;
        private float locYPosition;
        private PrintObjectMenu locCurrentMenu;
        private PrintObjectMenus locMenuStack;
        private const string ERR_OBJECT_CLOSED = "'PrintObject' object already closed";

        /// <summary>
        /// A null languages is logged and kept. A null font is logged and replaced by 8-point Arial
        /// so the metrics can still be computed. The bold font is also italic. Line height is the
        /// font height plus 3, e.g. 12 becomes 15.
        /// </summary>
        public PrintObject(Languages languages, Font baseFont) {
            locClosing = false;
            if(languages == null) {
                Logger.LogError("languages is null");
            }
            locLanguages = languages;

            bool ownsBaseFont = false;
            if (baseFont == null) {
                Logger.LogError("baseFont is null");
                baseFont = new Font("Arial", 8);
                ownsBaseFont = true;
            }
            // drawn on a page scaled by 72/100 (onBeginPage), the fonts are 100/72 larger to print at their size; in
            // world units, as Mono takes a size in points for 96-dpi pixels and prints those as points
            locBaseFont = new Font(baseFont.FontFamily, baseFont.SizeInPoints * 100 / 72, baseFont.Style, GraphicsUnit.World);
            locBoldFont = new Font(locBaseFont, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);
            locLineHeight = baseFont.GetHeight() + 3;
            if (ownsBaseFont) {
                baseFont.Dispose();
            }

            // Category -1 means no category has started; newCategory sets a real one.
            locLinesPerPage = 0;
            locCategoryIndex = -1;
            locPageIndex = 0;
            locLineIndex = 0;
            locYPosition = 0;
            locCurrentMenu = null;
            locMenuStack = new PrintObjectMenus();
        }

        /// <summary>
        /// Closes the current cursor and, through the stack's close, every stacked cursor;
        /// afterwards every member only logs.
        /// </summary>
        public void close() {
            if (locClosing) {
                Logger.LogError("'PrintObject' object already closed");;
                return;
            }
            locClosing = true;
            locLanguages = null;
            locBaseFont.Dispose();
            locBaseFont = null;
            locBoldFont.Dispose();
            locBoldFont = null;
            if (locCurrentMenu != null) {
                locCurrentMenu.close();
            }
            locCurrentMenu = null;
            locMenuStack.close();
            locMenuStack = null;
        }

        public Languages languages {
            get {
                if (locClosing) {
                    Logger.LogError("'PrintObject' object already closed");
                    return null;
                }
                return locLanguages;
            }
        }

        public Font baseFont {
            get {
                if (locClosing) {
                    Logger.LogError("'PrintObject' object already closed");
                    return null;
                }
                return locBaseFont;
            }
        }
        public Font boldFont {
            get {
                if (locClosing) {
                    Logger.LogError("'PrintObject' object already closed");
                    return null;
                }
                return locBoldFont;
            }
        }
        public float lineHeight {
            get {
                if (locClosing) {
                    Logger.LogError("'PrintObject' object already closed");
                    return 0;
                }
                return locLineHeight;
            }
        }

        public int linesPerPage {
            get {
                if (locClosing) {
                    Logger.LogError("'PrintObject' object already closed");
                    return 0;
                }
                return locLinesPerPage;
            }
        }
        public int lineIndex {
            get {
                if (locClosing) {
                    Logger.LogError("'PrintObject' object already closed");
                    return 0;
                }
                return locLineIndex;
            }
        }
        public float yPosition {
            get {
                if (locClosing) {
                    Logger.LogError("'PrintObject' object already closed");
                    return 0;
                }
                return locYPosition;
            }
        }
        public int pageIndex {
            get {
                if (locClosing) {
                    Logger.LogError("'PrintObject' object already closed");
                    return 0;
                }
                return locPageIndex;
            }
        }
        public int categoryIndex {
            get {
                if (locClosing) {
                    Logger.LogError("'PrintObject' object already closed");
                    return 0;
                }
                return locCategoryIndex;
            }
        }
        public PrintObjectMenu currentPrintingMenu {
            get {
                if (locClosing) {
                    Logger.LogError("'PrintObject' object already closed");
                    return null;
                }
                return locCurrentMenu;
            }
        }

        /// <summary>
        /// Resets a print job: pageIndex becomes 0, so the first onBeginPage makes it 1. Clearing
        /// the stack closes any cursors left over from an earlier run. Line counters are left for
        /// onBeginPage.
        /// </summary>
        public void onBeginPrint() {
            if (locClosing) {
                Logger.LogError("'PrintObject' object already closed");
                return;
            }
            locCategoryIndex = -1;
            locPageIndex = 0;
            locCurrentMenu = null;
            locMenuStack.Clear();
        }
        public void onBeginPage(PrintPageEventArgs ev) {
            if (locClosing) {
                Logger.LogError("'PrintObject' object already closed");
                return;
            }
            // Counts the whole lines that fit between the margins, rounded down: a margin height
            // of 900 with line height 15 gives 60. It is recalculated on every page.
            this.locLinesPerPage = (int)(ev.MarginBounds.Height / locLineHeight);
            // Mono places text in the printer's points whatever the page unit, while lines and clip rectangles follow
            // it: in points scaled by 72/100 (hundredths of an inch, a printer's Display unit) both draw alike
            ev.Graphics.PageUnit = GraphicsUnit.Point;
            ev.Graphics.Transform = new System.Drawing.Drawing2D.Matrix(0.72f, 0, 0, 0.72f, 0, 0);
            locPageIndex++;
            locLineIndex = 0;
            // Each onBeginLine adds one line height. With a top margin of 100 and line height 15,
            // the start is 70, the first line lands at 85 and the second at 100.
            locYPosition = ev.MarginBounds.Top - (locLineHeight * 2);
        }
        /// <summary>
        /// Moves the line counter and the drawing position together by one line; nothing here
        /// compares against linesPerPage.
        /// </summary>
        public void onBeginLine() {
            locLineIndex++;
            locYPosition += locLineHeight;
        }
        public void onSkipToLastLine() {
                // Advances until lineIndex equals linesPerPage - 1: with 60 lines and index 10 it
                // runs 49 times and stops at 59. It does nothing if already there or beyond, or
                // before the first page, when linesPerPage is 0.
                while ((locLinesPerPage - locLineIndex) > 1) {
                onBeginLine();
            }
        }
        public void onEndPrint() {
            if (locClosing) {
                Logger.LogError("'PrintObject' object already closed");
                return;
            }
        }

        /// <summary>
        /// Builds a new root over menus and makes it current at once; nextMenu then moves to its
        /// first child. Clearing the stack closes ancestor cursors left from the previous category.
        /// </summary>
        public void newCategory(int categoryIndex, Menus menus) {
            locCategoryIndex = categoryIndex;
            AMenu rootMenu = new BoardPrg4.Biz.MainMenu(menus);
            locCurrentMenu = new PrintObjectMenu(rootMenu);
            locMenuStack.Clear();
        }
        /// <summary>
        /// Pre-order depth-first step. It tries the current menu's next child and descends into it,
        /// pushing the current cursor. With no child left, it pops the parent and retries from
        /// there. With an empty stack the walk ends with no current cursor. For a root with
        /// children A (which holds A1) and B, successive calls give A, A1, B, then null. Recursion
        /// depth is at most the depth of the tree.
        /// </summary>
        public void nextMenu() {
            if (locClosing) {
                Logger.LogError("'PrintObject' object already closed");
                return;
            }
            if (locCurrentMenu == null) {
                Logger.LogError("locCurrentMenu is null");
                return;
            }
            locCurrentMenu.childIndex++;
            if (locCurrentMenu.childIndex < locCurrentMenu.menu.childs.Count) {
                // The parent is pushed with childIndex on the child being entered, so when the
                // walk returns to it the next increment moves to the following sibling.
                locMenuStack.Add(locCurrentMenu);
                locCurrentMenu = new PrintObjectMenu(locCurrentMenu.menu.childs[locCurrentMenu.childIndex]);
            } else {
                if (locMenuStack.Count > 0) {
                    locCurrentMenu = locMenuStack[locMenuStack.Count - 1];
                    locMenuStack.RemoveAt(locMenuStack.Count - 1);
                    // The recursive call increments the popped parent's childIndex, which either
                    // enters its next sibling or pops again.
                    nextMenu();
                } else {
                    // Null marks the end of the tree; callers see it through currentPrintingMenu.
                    locCurrentMenu = null;
                }
            }
        }
    }
}
