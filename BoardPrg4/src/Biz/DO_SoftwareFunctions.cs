/*
 * Builds and holds the list of software functions from the DO_SW_FUNCTIONS section, creating one
 * DO_SoftwareFunction per entry key and skipping entries that fail to parse. It also passes
 * language changes and close on to every item in the list.
 */
using System.Collections.Generic;
using BoardPrg4.Biz.Utility;

namespace BoardPrg4.Biz
{
    /// <summary>
    /// The list of SW functions.
    /// </summary>

    public class DO_SoftwareFunctions : System.Collections.Generic.List<DO_SoftwareFunction>, Ilocalized
    {
        private bool locClosing;

        private const string ERR_OBJECT_CLOSED = "'" + nameof(DO_SoftwareFunctions) + "' object already closed";

        public DO_SoftwareFunctions()
        {
            locClosing = false;
        }
        public void close()
        {
            if (locClosing)
            {
                GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;

            // Each item is closed before the list is cleared, so the items must not be used after
            // this call even if other references to them are kept.
            foreach (DO_SoftwareFunction item in this)
            {
                item.close();
            }
            Clear();
        }


        /// <summary>
        /// Create the list of SW functions
        /// </summary>
        public static DO_SoftwareFunctions fromBrdFile(BrdFileManager brdFileManager, ErrorUtil errorMessages, GenericBiz.Languages languages)
        {
            if (brdFileManager == null)
            {
                GenericBiz.Logger.LogError("brdFileManager is null");
                return null;
            }

            DO_SoftwareFunctions retObj = new DO_SoftwareFunctions();
            BrdFileSection section = brdFileManager.getSection("DO_SW_FUNCTIONS", false, errorMessages, languages);
            // A missing section yields an empty list, not null. Null is returned only when
            // brdFileManager is null.
            if (section == null)
            {
                return retObj;
            }
            foreach (BrdFileEntry entry in section.Values)
            {
                // Each item looks its entry up again by key. Failed items are left out and their
                // format errors go into errorMessages when one is given, so three entries with one
                // bad flag give a list of two.
                DO_SoftwareFunction item = DO_SoftwareFunction.fromBrdFile(entry.key, brdFileManager, errorMessages, languages);
                if (item != null)
                {
                    retObj.Add(item);
                }
            }
            return retObj;
        }

        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, GenericBiz.Languages languages, ErrorUtil errorMessages)
        {
            if (locClosing)
            {
                GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (brdFileManager == null)
            {
                GenericBiz.Logger.LogError("No brdFileManager");
                return;
            }
            if (languages == null)
            {
                GenericBiz.Logger.LogError("No brdFileManager");
                return;
            }

            // Each item refreshes its own description, since the list itself holds no localized
            // text.
            foreach (DO_SoftwareFunction item in this)
            {
                ((Ilocalized)item).onLanguageChange(brdFileManager, languages, errorMessages);
            }
        }

    }
} // namespace
