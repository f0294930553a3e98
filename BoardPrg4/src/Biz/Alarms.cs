/*
 * Builds the alarms of the ALARMS section of a BRD file, links each to the analog or digital input
 * that raises it, and keeps two display texts per alarm current. Alarms.fromBrdFile creates the
 * container menu and calls Alarm.fromBrdFile for each key. That method parses the numeric code
 * from the key, then reads the internal index, related I/O name, threshold index and PLC flag from
 * the comma-separated value. When the related I/O has a message parameter, the alarm subscribes to
 * its onModified event. The resource descriptions are rebuilt on that event, on a language change
 * and in updateResourceMenu. Each object may be closed once; afterwards accessors log and return
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.Text;

using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;


namespace BoardPrg4.Biz
{
    /// <summary>
    /// Represents a fault. As defined in BRD file.
    /// </summary>
    public class Alarm : Ilocalized, IResource
    {
        /// <summary>
        /// Set once by close; every accessor and handler tests it first, because close nulls the
        /// strings they read.
        /// </summary>
        private bool locClosing;
        private string locCodeName;
        /// <summary>
        /// Number taken from the key after the "AL_" prefix, e.g. 7 for "AL_7".
        /// </summary>
        private int locNumericCode;
        private string locLocalizedDescription;
        private string locResourceDescription;
        private string locResourceShortDescription;
        /// <summary>
        /// First field of the value. It is also the base of IResource.numericCode.
        /// </summary>
        private int locInternalIndex;
        /// <summary>
        /// Analog or digital input named in the second field, or null when that field is missing or
        /// empty.
        /// </summary>
        private IIOAlarm locRelatedItem;
        /// <summary>
        /// Message parameter of the related input. While it is set, this alarm is subscribed to its
        /// onModified event.
        /// </summary>
        private Parameter locRelatedMessageParam;
        /// <summary>
        /// Third field. It is 0 when the field is missing, and a value above 0 is appended as "
        /// (n)" to the fallback description.
        /// </summary>
        private int locThresholdIndex;
        private bool locIsPlc;
        /// <summary>
        /// Created at the end of fromBrdFile. close and updateResourceMenu use it directly, so they
        /// work on objects built there.
        /// </summary>
        private Res_Menu locResourceMenu;
        /// <summary>
        /// Not read from the file. It starts false and changes only through the isEnabled setter.
        /// </summary>
        private bool locEnabled;
        private const string ERR_OBJECT_CLOSED = "'Alarm' object already closed";

        /// <summary>
        /// Private, so fromBrdFile is the only way to obtain an Alarm.
        /// </summary>
        private Alarm()
        {
            locClosing = false;
            locCodeName = "";
            locNumericCode = 0;
            locLocalizedDescription = "";
            locResourceDescription = "";
            locResourceShortDescription = "";
            locInternalIndex = 0;
            locRelatedItem = null;
            locRelatedMessageParam = null;
            locThresholdIndex = 0;
            locIsPlc = false;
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
            locCodeName = null;
            locLocalizedDescription = null;
            locResourceDescription = null;
            locResourceShortDescription = null;
            locRelatedItem = null;
            // Unsubscribing stops the parameter's event from calling onRelatedMessageModified on a
            // closed alarm and from keeping a reference to it.
            if (locRelatedMessageParam != null)
            {
                locRelatedMessageParam.onModified -= onRelatedMessageModified;
            }
            locRelatedMessageParam = null;
        }

        /// <summary>
        /// Codename in BRD file. AL_x, where x is a number.
        /// </summary>
        public string codeName
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locCodeName;
            }
        }
        /// <summary>
        /// Only the numberic part of the codeName.
        /// </summary>
        public int numericCode
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locNumericCode;
            }
        }
        /// <summary>
        /// Message in current language.
        /// </summary>
        public string localizedDescription
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locLocalizedDescription;
            }
        }

        /// <summary>
        /// To display in the faults sections.
        /// </summary>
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
        /// <summary>
        /// Index in firmware. Values are the same as 4096 bits enum.
        /// </summary>
        public int internalIndex
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locInternalIndex;
            }
        }
        /// <summary>
        /// The I/O which causes the fault. Might be empty.
        /// </summary>
        public IIOAlarm relatedItem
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
        /// <summary>
        /// The message param related to the I/O. Might be empty.
        /// </summary>
        public Parameter relatedMessageParam
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locRelatedMessageParam;
            }
        }
        /// <summary>
        /// If the alarm is raised by an I/O, maybe this index determines which threshold triggers the alarm.
        /// If this value == 0, there is no I/O or, if there is an I/O, it is digital and implicitly its threshold is 1.
        /// </summary>
        public int thresholdIndex
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locThresholdIndex;
            }
        }
        /// <summary>
        /// When the alarm was raised by the PLC.
        /// </summary>
        public bool isPlc
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return false;
                }
                return locIsPlc;
            }
        }
        /// <summary>
        /// Indicates whether the alarm is enabled in the device. This info is send at configuration time.
        /// </summary>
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


        /// <summary>
        /// Creates an Alarm object from a section in a BRD file.
        /// </summary>
        /// <param name="key">Key of section in BRD file.</param>
        /// <param name="brdFileManager">BRD file.</param>
        /// <param name="analogueInputs">To search for the alarm's I/O (if any).</param>
        /// <param name="digitalInputs">To search for the alarm's I/O (if any).</param>
        /// <param name="languages">Languages object associated with the BRD file.</param>
        /// <param name="errorMessages">ErrorUtil object to save the possible error(s).</param>
        /// <returns></returns>
        public static Alarm fromBrdFile(string key, BrdFileManager brdFileManager, DI_List digitalInputs, AI_List analogueInputs,
            ErrorUtil errorMessages, Languages languages)
        {
            // Returns null on any failure. Null arguments are only logged, while malformed values
            // add defaultError to errorMessages when one is given.
            if (brdFileManager == null)
            {
                Logger.LogError("brdFileManager is null");
                return null;
            }
            if (digitalInputs == null)
            {
                Logger.LogError("digitalInputs is null");
                return null;
            }
            if (analogueInputs == null)
            {
                Logger.LogError("analogueInputs is null");
                return null;
            }
            if (key == null)
            {
                Logger.LogError("Key is null");
                return null;
            }
            BrdFileEntry entry = brdFileManager.getEntry("ALARMS", key, true, errorMessages, languages);
            if (entry == null)
            {
                return null;
            }
            string value = entry.value;
            string defaultError = "";
            try
            {
                defaultError =
                    brdFileManager.formatError(languages, entry.row, "WrongKeyValue")
                    .Replace("%1", entry.key).Replace("%2", "ALARMS").Replace("%3", StringUtil.notNull(value));
            }
            catch (Exception) { }
            if (value == null)
            {
                if (errorMessages != null)
                {
                    errorMessages.Add(defaultError);
                }
                return null;
            }
            string[] parts = value.Split(',');
            if (parts.Length < 1)
            {
                if (errorMessages != null)
                {
                    errorMessages.Add(defaultError);
                }
                return null;
            }
            // The object is created before the key is validated and is discarded if any later
            // check fails.
            Alarm res = new Alarm();
            res.locCodeName = key;
            // The prefix check is case-sensitive. "AL_12" passes with numeric code 12, while
            // "al_12" or "ALARM12" rejects the alarm.
            if (!key.StartsWith("AL_"))
            {
                if (errorMessages != null)
                {
                    errorMessages.Add(defaultError);
                }
                return null;
            }
            if (!NumberUtil.TryParse(key.Substring("AL_".Length), out res.locNumericCode))
            {
                if (errorMessages != null)
                {
                    errorMessages.Add(defaultError);
                }
                return null;
            }
            // index walks the fields in order. For "35,AI_2,1,0" the internal index is 35, the
            // related input is AI_2, the threshold is 1 and isPlc stays false.
            int index = 0;
            if (!NumberUtil.TryParse(parts[index++], out res.locInternalIndex))
            {
                if (errorMessages != null)
                {
                    errorMessages.Add(defaultError);
                }
                return null;
            }
            res.locRelatedItem = null;
            res.locRelatedMessageParam = null;
            // Fields after the first are optional. Missing trailing fields keep the constructor
            // defaults: no I/O, threshold 0 and not PLC.
            if (parts.Length >= 2) // If it is missing, there is no associated I/O.
            {
                string relatedName = parts[index++].Trim();
                if (!relatedName.Equals(""))
                {
                    // Matching on code names is exact and case-sensitive. Analog inputs are
                    // searched first and digital inputs only when no analog matched, so a name in
                    // both lists binds to the analog input.
                    foreach (AI ai in analogueInputs)
                    {
                        if (ai.codeName.Equals(relatedName))
                        {
                            res.locRelatedItem = ai;
                            break;
                        }
                    }
                    if (res.locRelatedItem == null)
                    {
                        foreach (DI di in digitalInputs)
                        {
                            if (di.codeName.Equals(relatedName))
                            {
                                res.locRelatedItem = di;
                                break;
                            }
                        }
                    }
                    // A non-empty name that matches no input rejects the whole alarm, not just the
                    // link.
                    if (res.locRelatedItem == null)
                    {
                        // No I/O found => Error.
                        if (errorMessages != null)
                        {
                            errorMessages.Add(defaultError);
                        }
                        return null;
                    }
                    // The input may have no message parameter; then the alarm is not subscribed
                    // and only its own message feeds the descriptions.
                    res.locRelatedMessageParam = res.locRelatedItem.getMessageParameter();
                    if (res.locRelatedMessageParam != null)
                    {
                        res.locRelatedMessageParam.onModified += res.onRelatedMessageModified;
                    }
                }
            }
            if (parts.Length >= 3)
            {
                if (!NumberUtil.TryParse(parts[index++], out res.locThresholdIndex))
                {
                    if (errorMessages != null)
                    {
                        errorMessages.Add(defaultError);
                    }
                    return null;
                }
            }
            if (parts.Length >= 4)
            {
                int isPlc;
                if (!NumberUtil.TryParse(parts[index++], out isPlc))
                {
                    if (errorMessages != null)
                    {
                        errorMessages.Add(defaultError);
                    }
                    return null;
                }
                // Any nonzero number counts as PLC, e.g. "1" or "2".
                res.locIsPlc = isPlc != 0;
            }
            ((Ilocalized)res).onLanguageChange(brdFileManager, languages, errorMessages);
            // The localized and resource descriptions were already built just above. The menu only
            // takes the code name and gets its text when updateResourceMenu runs.
            res.locResourceMenu = new Res_Menu(res.codeName, brdFileManager, errorMessages, languages);
            return res;
        }

        /// <summary>
        /// Points the menu at this alarm, rebuilds both descriptions and copies the long
        /// description into the menu. It returns null once the alarm is closed.
        /// </summary>
        public Res_Menu updateResourceMenu()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }
            locResourceMenu.underlyingItem = this;
            // Passing the related parameter as sender lets the rebuild fall back to its edit value
            // when no localized message exists.
            onRelatedMessageModified(locRelatedMessageParam, null); // To create resource name if needed.
            locResourceMenu.localizedDescription = ((IResource)this).description();
            return locResourceMenu;
        }

        /// <summary>
        /// If related message is modified => fault message is also modified.
        /// </summary>
        private void onRelatedMessageModified(object sender, ParameterModifiedEventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            // The long description starts with the code name in a 28-character column. "AL_7"
            // becomes "AL_7" plus 24 spaces.
            String description = locCodeName;
            // Names longer than 27 characters are cut to 27, so at least one space always
            // separates the name from the text that follows.
            if (description.Length > 27)
            {
                description = description.Substring(0, 27);
            }
            description = description.PadRight(28);
            // The alarm's own message wins. For example, "AL_7" padded to 28 characters followed
            // by "Overpressure".
            if (!locLocalizedDescription.Equals(""))
            {
                description += locLocalizedDescription;
            }
            else if (sender != null)
            {
                // Used only without a message and with a sender. An edit value "Tank high" with
                // threshold 2 gives the padded code name followed by "Tank high (2)". With no
                // sender either, the long description is just the padded name.
                StringBuilder sb = new StringBuilder(((Parameter)sender).editValue);
                if (locThresholdIndex > 0)
                {
                    sb.Append(" (");
                    sb.Append(locThresholdIndex.ToString());
                    sb.Append(")");
                }
                description += sb.ToString();
            }
            locResourceDescription = description;
            // The short form is "AL_7 - Overpressure", or just "AL_7" when there is no message. It
            // never uses the parameter's value.
            description = locCodeName;
            if (!locLocalizedDescription.Equals(""))
            {
                description += " - ";
                description += locLocalizedDescription;
            }
            locResourceShortDescription = description;
        }
        public override string ToString()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            return locCodeName + " (" + locLocalizedDescription + ")";
        }

        #region Implemented interface Ilocalized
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
            // The message is looked up by code name. The result replaces the localized
            // description, and both resource descriptions are rebuilt from it right after.
            String val = brdFileManager.getMessage(languages, locCodeName, false, errorMessages);
            locLocalizedDescription = val;
            onRelatedMessageModified(relatedMessageParam, null); // Update message.
        }
        #endregion

        #region Implemented interface IResource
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
            return locCodeName;
        }
        int IResource.numericCode()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return 0;
            }
            // Sets bit 4096 on the internal index. An index of 35 gives 4131, and an index that
            // already contains 4096 stays the same.
            return 4096 | internalIndex;
        }
        #endregion
    }

    /// <summary>
    /// Represents the alarms defined in the BRD file.
    /// </summary>
    public class Alarms : List<Alarm>, Ilocalized
    {
        /// <summary>
        /// Set once by close; afterwards the indexers and resourceMenu log and return null.
        /// </summary>
        private bool locClosing;
        /// <summary>
        /// Created by fromBrdFile even when the ALARMS section is missing, because close closes it
        /// directly.
        /// </summary>
        private IO_ContainerMenu locResourceMenu;
        private const string ERR_OBJECT_CLOSED = "'Alarms' object already closed";

        public Alarms()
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
            foreach (Alarm i in this)
            {
                i.close();
            }
            Clear();
        }

        /// <summary>
        /// Hides the List indexer only when accessed through an Alarms reference. An out-of-range
        /// index is logged and gives null instead of an exception.
        /// </summary>
        public new Alarm this[int index]
        {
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
        /// <summary>
        /// Case-insensitive linear search that returns the first match, so "al_7" finds "AL_7". It
        /// returns null when nothing matches.
        /// </summary>
        public Alarm this[string key]
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                foreach (Alarm o in this)
                {
                    if (string.Compare(o.codeName, key, true) == 0)
                    {
                        return o;
                    }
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

        /// <summary>
        /// Creates this object with the contents of a given BRD file.
        /// </summary>
        /// <param name="brdFileManager">The BRD file.</param>
        /// <param name="digitalInputs">To search for the alarms' I/O.</param>
        /// <param name="analogueInputs">To search for the alarms' I/O.</param>
        /// <param name="errorMessages">To store the possible error(s).</param>
        /// <param name="languages">With the same language in which the BRD file was opened.</param>
        /// <returns>The alarms object or null if error.</returns>
        public static Alarms fromBrdFile(BrdFileManager brdFileManager, DI_List digitalInputs, AI_List analogueInputs,
            ErrorUtil errorMessages, Languages languages)
        {
            // Only a null manager yields null. If either input list is null, every
            // Alarm.fromBrdFile call logs and returns null, so the result is an empty list.
            if (brdFileManager == null)
            {
                Logger.LogError("brdFileManager is null");
                return null;
            }
            Alarms res = new Alarms();
            // The menu is built before the section lookup so it exists even for a file without
            // alarms.
            res.locResourceMenu = new IO_ContainerMenu("Alarms", brdFileManager, errorMessages, languages);
            BrdFileSection section = brdFileManager.getSection("ALARMS", false, errorMessages, languages);
            if (section == null)
            {
                return res;
            }
            foreach (BrdFileEntry entry in section.Values)
            {
                Alarm alarm = Alarm.fromBrdFile(entry.key, brdFileManager, digitalInputs, analogueInputs, errorMessages, languages);
                if (alarm != null)
                {
                    res.Add(alarm);
                }
            }
            return res;
        }

        #region Implemented interface Ilocalized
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
            // Each alarm refetches its message and rebuilds its resource descriptions.
            foreach (Alarm a in this)
            {
                ((Ilocalized)a).onLanguageChange(brdFileManager, languages, errorMessages);
            }
        }
        #endregion
    }
}
