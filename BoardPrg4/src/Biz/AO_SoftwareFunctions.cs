/*
 * Loads each key of "AO_SW_FUNCTIONS" into AO_SoftwareFunction objects, resolving their parameter
 * names against the given Parameters, and keeps those that parse. Language changes and close are
 * forwarded to every element.
 */
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;
using System.Collections.Generic;

namespace BoardPrg4.Biz
{
    public class AO_SoftwareFunctions : List<AO_SoftwareFunction>, Ilocalized
    {
        /// <summary>
        /// Once set by close, a further close or language change only logs; the list is already
        /// empty by then.
        /// </summary>
        private bool locClosing;

        private const string ERR_OBJECT_CLOSED = "'AO_SoftwareFunctions' object already closed";



        public AO_SoftwareFunctions()
            : base()
        {
            this.locClosing = false;
        }
        /// <summary>
        /// A second call only logs. Each element is closed before the list is cleared.
        /// </summary>
        public void close()
        {
            if (this.locClosing)
            {
                Logger.LogError(AO_SoftwareFunctions.ERR_OBJECT_CLOSED);
                return;
            }

            this.locClosing = true;

            foreach (AO_SoftwareFunction item in this)
            {
                item.close();
            }
            this.Clear();
        }



        /// <summary>
        /// Returns null only for a null brdFileManager; a missing section gives an empty list. Each
        /// key is handed to AO_SoftwareFunction.fromBrdFile, which reads the entry again. Entries
        /// it rejects are left out, and their messages end up in errorMessages.
        /// </summary>
        public static AO_SoftwareFunctions fromBrdFile(BrdFileManager brdFileManager, Parameters parameters, ErrorUtil errorMessages, Languages languages)
        {
            if (brdFileManager == null)
            {
                Logger.LogError("brdFileManager is null");
                return null;
            }

            AO_SoftwareFunctions ret = new AO_SoftwareFunctions();

            BrdFileSection section = brdFileManager.getSection("AO_SW_FUNCTIONS", false, errorMessages, languages);
            if (section == null)
            {
                return ret; // "ok"
            }
            foreach (BrdFileEntry entry in section.Values)
            {
                AO_SoftwareFunction item = AO_SoftwareFunction.fromBrdFile(entry.key, brdFileManager, parameters, errorMessages, languages);
                if (item != null)
                {
                    ret.Add(item);
                }
            }
            return ret;
        }



        /// <summary>
        /// Each element refreshes its own description; the list holds no text of its own.
        /// </summary>
        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages)
        {
            if (this.locClosing)
            {
                Logger.LogError(AO_SoftwareFunctions.ERR_OBJECT_CLOSED);
                return;
            }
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

            foreach (AO_SoftwareFunction item in this)
            {
                ((Ilocalized)item).onLanguageChange(brdFileManager, languages, errorMessages);
            }
        }
    }
}
