/*
 * Holds the threshold-status wrappers for a list of analogue inputs, together with one container
 * menu. fromAI_List creates the menu first, then one ThresholdStatus per input, and drops any
 * input for which fromAi returns null, so item positions need not match input positions. The
 * indexers log and return null instead of throwing. Language changes are forwarded to every item,
 * and close releases the menu and each item before emptying the list.
 */
using System.Collections.Generic;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz
{
    /// <summary>
    /// Add, Count and enumeration come from List; the members below add closed-state checks and
    /// lookups.
    /// </summary>
    public class ThresholdStatuses : List<ThresholdStatus>, Ilocalized
    {
        private bool locClosing;
        private IO_ContainerMenu locResourceMenu;

        public ThresholdStatuses()
        {
            locClosing = false;
            locResourceMenu = null;
        }

        public void close()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            locClosing = true;
            locResourceMenu.close();
            locResourceMenu = null;
            // Each item's close detaches its handler from its input's message parameter, so items
            // are closed before Clear drops them.
            foreach (ThresholdStatus item in this)
                item.close();
            Clear();
        }

        //properties
        public new ThresholdStatus this[int index]
        {
            // Declared with "new", this hides the List indexer only when called through a
            // ThresholdStatuses reference; through a List<ThresholdStatus> reference, the base
            // indexer throws on a bad index. Example: with Count 3, index 3 logs "index bigger
            // than size" and returns null.
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }

                if (index < 0)
                {
                    Logger.LogError("index less than zero");
                    return null;
                }

                if (index >= Count)
                {
                    Logger.LogError("index bigger than size");
                    return null;
                }

                return base[index];
            }
        }

        public ThresholdStatus this[string key]
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }

                foreach (ThresholdStatus item in this)
                {
                    // Linear, case-insensitive search on the "AT_" code name: "at_2" matches the
                    // item built from input "AI_2", while "AI_2" matches nothing. Returns the
                    // first match, or null when none is found.
                    if (string.Compare(((IResource)item).codeName(), key, true) == 0)
                        return item;
                }
                return null;
            }
        }

        public IO_ContainerMenu resourceMenu
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locResourceMenu;
            }
        }

        //static
        public static ThresholdStatuses fromAI_List(BrdFileManager brdFileManager, AI_List analogueInputs, ErrorUtil errorMessages, Languages languages)
        {
            if (brdFileManager == null)
            {
                Logger.LogError("brdFileManager is null");
                return null;
            }

            var items = new ThresholdStatuses();
            // The container menu is keyed by a fixed message name and is created before the loop,
            // so an empty input list still yields a collection with a menu.
            items.locResourceMenu = new IO_ContainerMenu("AnalogueThresholdsStatus", brdFileManager, errorMessages, languages);

            foreach (AI analogueInput in analogueInputs)
            {
                var newItem = ThresholdStatus.fromAi(brdFileManager, analogueInput, errorMessages, languages);
                if (newItem != null)
                    items.Add(newItem);
            }

            return items;
        }

        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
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

            // Each item recomputes its own descriptions; the container menu is not touched here.
            foreach (ThresholdStatus item in this)
                ((Ilocalized)item).onLanguageChange(brdFileManager, languages, errorMessages);
        }

        //constants

        private const string ERR_OBJECT_CLOSED = "'ThresholdStatuses' object already closed";
    }
}
