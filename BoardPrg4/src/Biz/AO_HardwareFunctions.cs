/*
 * Loads every key of the "AO_HW_FUNCTIONS" section into a list of AO_HardwareFunction objects,
 * dropping those that fail to parse. It also passes language changes and close on to each element.
 */
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;
using System.Collections.Generic;

namespace BoardPrg4.Biz
{
    public class AO_HardwareFunctions : List<AO_HardwareFunction>, Ilocalized
    {
        /// <summary>
        /// Once set by close, a further close or language change only logs; the list is already
        /// empty by then.
        /// </summary>
        private bool locClosing;

        private const string ERR_OBJECT_CLOSED = "'AO_HardwareFunctions' object already closed";



        public AO_HardwareFunctions()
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
                Logger.LogError(AO_HardwareFunctions.ERR_OBJECT_CLOSED);
                return;
            }

            this.locClosing = true;

            foreach (AO_HardwareFunction item in this)
            {
                item.close();
            }
            this.Clear();
        }



        /// <summary>
        /// Returns null only when brdFileManager is null; a missing section yields an empty list.
        /// Each key is parsed again by AO_HardwareFunction.fromBrdFile, and null results are left
        /// out, so the order follows section.Values.
        /// </summary>
        public static AO_HardwareFunctions fromBrdFile(BrdFileManager brdFileManager, ErrorUtil errorMessages, Languages languages)
        {
            if (brdFileManager == null)
            {
                Logger.LogError("brdFileManager is null");
                return null;
            }

            AO_HardwareFunctions ret = new AO_HardwareFunctions();

            BrdFileSection section = brdFileManager.getSection("AO_HW_FUNCTIONS", false, errorMessages, languages);
            if (section == null)
            {
                return ret; // "ok"
            }
            foreach (BrdFileEntry entry in section.Values)
            {
                AO_HardwareFunction item = AO_HardwareFunction.fromBrdFile(entry.key, brdFileManager, errorMessages, languages);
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
                Logger.LogError(AO_HardwareFunctions.ERR_OBJECT_CLOSED);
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

            foreach (AO_HardwareFunction item in this)
            {
                ((Ilocalized)item).onLanguageChange(brdFileManager, languages, errorMessages);
            }
        }
    }
}
