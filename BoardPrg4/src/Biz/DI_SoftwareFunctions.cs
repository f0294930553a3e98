/*
 * Holds every software function parsed from the DI_SW_FUNCTIONS section, each loaded by key
 * through DI_SoftwareFunction.fromBrdFile. Language changes and close are passed on to each item,
 * so the list and its items are refreshed or released together.
 */
using System.Collections.Generic;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz
{
    /// <summary>
    /// Inherits List so that callers can enumerate and index the parsed functions directly.
    /// </summary>
    public class DI_SoftwareFunctions : List<DI_SoftwareFunction>, Ilocalized
    {
        /**********************************************************************/
        // ------------------------------------------------------
        // var
        
        private bool locClosing = false;

        // ------------------------------------------------------
        // cost
        
        private const string ERR_OBJECT_CLOSED  = "'DI_SoftwareFunctions' object already closed";

        // -------------------------------------------
        public DI_SoftwareFunctions()
        {
            locClosing = false;
        }

        // -------------------------------------------
        public void close()
        {
            // Items are closed before the list is cleared, so an item reference a caller still
            // holds also reports itself closed.
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; } locClosing = true;

            foreach (DI_SoftwareFunction item in this)
            {
                item.close();
            }
            this.Clear();
        }

        // -------------------------------------------
        public static DI_SoftwareFunctions fromBrdFile(BrdFileManager brdFileManager, ErrorUtil errorMessages, Languages languages)
        {
            if (brdFileManager == null)
            {
                Logger.LogError("brdFileManager is null");
                return null;
            }

            DI_SoftwareFunctions obj = new DI_SoftwareFunctions();
            // A missing section is not treated as an error: with a valid manager, an empty
            // collection comes back rather than null, so callers can enumerate the result
            // directly.
            BrdFileSection section = brdFileManager.getSection("DI_SW_FUNCTIONS", false, errorMessages, languages);
            if (section == null)
                return obj;
            foreach (BrdFileEntry entry in section.Values)
            {
                // Each entry is parsed again by its key. Entries that fail to parse are skipped
                // here, and any message about them is left in errorMessages by the item parser.
                DI_SoftwareFunction item = DI_SoftwareFunction.fromBrdFile(entry.key, brdFileManager, errorMessages, languages);
                if (item!=null)
                    obj.Add(item);
            }

            return obj;
        }

        // -------------------------------------------
        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }

            if (brdFileManager == null)
            {
                Logger.LogError("No brdFileManager");
                return;
            }
            if (languages == null)
            {
                Logger.LogError("No brdFileManager");
                return;
            }

            // Each item re-reads its own description under its own code name, using the same
            // manager and languages.
            foreach (DI_SoftwareFunction item in this)
            {
                ((Ilocalized)item).onLanguageChange(brdFileManager, languages, errorMessages);
            }
        }
    }
}
