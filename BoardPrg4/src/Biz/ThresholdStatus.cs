/*
 * Wraps one analogue input as a threshold-status resource whose descriptions and code name are the
 * input's own, with "AI_" turned into "AT_". fromAi builds the wrapper and subscribes it to the
 * input's message parameter, so the cached descriptions are recomputed whenever that parameter
 * changes. It then computes them once and creates the resource menu. updateResourceMenu refreshes
 * the descriptions and copies them into the menu each time it is called. After close, every member
 * logs an error and returns an empty or default value instead of touching the released fields.
 */
using System;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz
{
    public class ThresholdStatus : Ilocalized, IResource
    {
        /// <summary>
        /// Set only by close. Every member checks it first, so a closed instance returns "", null,
        /// false or 0 instead of using cleared fields.
        /// </summary>
        private bool locClosing;
        /// <summary>
        /// Cached copy of the related input's description with "AI_" replaced by "AT_". Only
        /// onRelatedMessageModified writes it, and it writes the short description with the same
        /// text.
        /// </summary>
        private string locResourceDescription;
        private string locResourceShortDescription;
        private AI locRelatedItem;
        private Res_Menu locResourceMenu;
        private bool locEnabled;

        /// <summary>
        /// Private, so within this class instances are created only by fromAi, which fills in the
        /// related input and the menu.
        /// </summary>
        private ThresholdStatus()
        {
            locClosing = false;
            locResourceDescription = "";
            locResourceShortDescription = "";
            locRelatedItem = null;
            locResourceMenu = null;
            locEnabled = false;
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
            locResourceDescription = null;
            locResourceShortDescription = null;
            
            // The handler is removed before the input reference is dropped. If it stayed attached,
            // the input's message parameter would keep this closed object reachable, and each
            // later change would log ERR_OBJECT_CLOSED.
            if(locRelatedItem.messageParam!=null)
                locRelatedItem.messageParam.onModified -= onRelatedMessageModified;
            
            locRelatedItem = null;
        }

        //properties
        public string resourceDescription
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locResourceDescription;
            }
        }

        public string resourceShortDescription
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locResourceShortDescription;
            }
        }

        public AI relatedItem
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locRelatedItem;
            }
        }

        public bool isEnabled
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return false;
                }
                return locEnabled;
            }
            set
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }
                locEnabled = value;
            }
        }

        public static ThresholdStatus fromAi(BrdFileManager brdFileManager, AI analogueInput, ErrorUtil errorMessages, Languages languages)
        {
            if (analogueInput == null)
            {
                Logger.LogError("analogueInputs is null");
                return null;
            }

            var item = new ThresholdStatus();
            item.locRelatedItem = analogueInput;

            // This subscription ties the cached descriptions to the input: every onModified raised
            // by its message parameter reruns onRelatedMessageModified. An input without a message
            // parameter gets its descriptions only from the call below and from
            // updateResourceMenu.
            if (item.locRelatedItem.messageParam != null)
                item.locRelatedItem.messageParam.onModified += item.onRelatedMessageModified;

            ((Ilocalized)item).onLanguageChange(brdFileManager, languages, errorMessages);
            // The menu is named with the input's own code name, so it keeps the "AI_" prefix,
            // unlike IResource.codeName. It is created after the descriptions are computed.
            item.locResourceMenu = new Res_Menu(item.locRelatedItem.codeName, brdFileManager, errorMessages, languages);
            
            return item;
        }

        //methods
        public Res_Menu updateResourceMenu()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }

            // Descriptions are recomputed before being copied, so the menu shows the input's
            // current text even if no change event has arrived.
            locResourceMenu.underlyingItem = this;
            onRelatedMessageModified(locRelatedItem.messageParam, null);
            locResourceMenu.localizedDescription = ((IResource)this).description();
            return locResourceMenu;
        }

        /// <summary>
        /// Neither sender nor args is read, so callers may pass null. Example: an input described
        /// "AI_3 level" gives "AT_3 level" for both the long and the short description.
        /// </summary>
        private void onRelatedMessageModified(object sender, ParameterModifiedEventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // Replace changes every occurrence of "AI_" in the text, not only a leading one.
            locResourceDescription = ((IResource)locRelatedItem).description().Replace("AI_", "AT_");
            locResourceShortDescription = locResourceDescription;
        }

        public override string ToString()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            return locResourceDescription;
        }

        /// <summary>
        /// Only recomputes the cached descriptions from the input. The manager and languages are
        /// checked for null but otherwise unused here.
        /// </summary>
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

            onRelatedMessageModified(null, null);
        }

        #region IResource:

        string IResource.description()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            return locResourceDescription;
        }

        string IResource.shortDescription()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            return locResourceShortDescription;
        }

        bool IResource.isEnabled()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return locEnabled;
        }

        string IResource.codeName()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            // Derived on each call rather than cached, e.g. "AI_7" becomes "AT_7".
            // ThresholdStatuses' string indexer compares keys against this form.
            return locRelatedItem.codeName.Replace("AI_", "AT_");
        }

        int IResource.numericCode()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return 0;
            }
            // Ors 8192 onto the input's index, e.g. internalIndex 5 gives 8192 | 5 = 8197. The
            // result stays distinct from the plain index only while indexes are below 8192.
            return 8192 | locRelatedItem.internalIndex;
        }
        #endregion

        //constant data

        private const string ERR_OBJECT_CLOSED = "'ThresholdStatus' object already closed";
    }
}
