/*
 * Models one configurable device log as a selection of log items kept in several lists: fixed
 * defaults and configurable defaults read from the board file, the working edit list, the list
 * last read from the device, and a saved snapshot. fromBrdFile builds the object from the LOGS
 * section and seeds the edit list from the defaults. fromParFile/toParFile and fromBynary/toBynary
 * move the selection to and from a comma-separated text form and a descriptor of 16-bit words. The
 * interface methods copy and compare these lists through IManage, so edit, device and saved states
 * can be checked against each other. After close, most members log an error and return an empty,
 * zero, null or false value instead of touching the lists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Utility;

namespace BoardPrg4.Biz {
    public class Log: IValue, Ilocalized, IEditableItem, IIOItem, IResource {
        /// <summary>
        /// Set only by close and never cleared; the guards at the top of the members test it.
        /// </summary>
        private bool locClosing;

        private string locCodeName;
        private string locLocalizedDescription;
        private string locKeyForParFile;

        private Int64 locMaxSize;
        private int locBlockSize;
        /// <summary>
        /// Total item slots in one record, from '&lt;base&gt;MaxItemsPerRecord'; toBynary always
        /// writes this many slots after the count word.
        /// </summary>
        private int locMaxItemsPerRecord;
        /// <summary>
        /// Leading slots that always hold locFixedDefaultList; the first this many entries of
        /// locAvailableItems are summed into locFixedItemsSize.
        /// </summary>
        private int locFixedItemsPerRecord;
        private int locFixedItemsSize; //in bytes
        /// <summary>
        /// Derived as max minus fixed; it caps how many items the edit list takes in fromParFile
        /// and in the maximum and random presets.
        /// </summary>
        private int locConfigurableItemsPerRecord;

        /**
         * reference to object: do not close
         */
        private LogItems locAvailableItems;
        /// <summary>
        /// Items for the fixed slots, in order; both output forms write them ahead of the edit
        /// list, and fromBynary requires them to match.
        /// </summary>
        private LogItems locFixedDefaultList;
        /// <summary>
        /// Default items for the configurable slots only.
        /// </summary>
        private LogItems locDefaultList;
        /// <summary>
        /// Configurable items only; fixed items are never stored here but are added on output.
        /// </summary>
        private LogItems locOnEdit;
        /// <summary>
        /// Filled by fromBynary, initDeviceAsDefault or a default copy; compared with locOnEdit by
        /// isDifferent.
        /// </summary>
        private LogItems locOnDevice;
        /// <summary>
        /// Snapshot written by copyEditToSaved and compared by isSaved.
        /// </summary>
        private LogItems locSaved;

        private IO_Menu locMenu;

        private const string ERR_OBJECT_CLOSED = "'Log' object already closed";
        /// <summary>
        /// The '%1' placeholder is replaced with the field name before logging.
        /// </summary>
        private const string ERR_FIELD_NULL = "'%1' field is null";

        /// <summary>
        /// All five lists exist from construction; locAvailableItems and locMenu stay null until
        /// fromBrdFile sets them.
        /// </summary>
        public Log(string codeName) {
            locClosing = false;
            locCodeName = codeName;
            locLocalizedDescription = "";
            locKeyForParFile = "";
            locMaxSize = 0;
            locBlockSize = 0;
            locMaxItemsPerRecord = 0;
            locFixedItemsPerRecord = 0;
            locFixedItemsSize = 0;
            locConfigurableItemsPerRecord = 0;
            locAvailableItems = null;
            locFixedDefaultList = new LogItems(false);
            locDefaultList = new LogItems(false);
            locOnEdit = new LogItems(false);
            locOnDevice = new LogItems(false);
            locSaved = new LogItems(false);
            locMenu = null;
        }

        /// <summary>
        /// Closes the owned menu and lists and clears the strings; a second call only logs an
        /// error. locAvailableItems is dropped without being closed.
        /// </summary>
        public void close() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;
            locMenu.close();
            locMenu = null;
            locAvailableItems = null;
            locFixedDefaultList.close();
            locFixedDefaultList = null;
            locDefaultList.close();
            locDefaultList = null;
            locOnEdit.close();
            locOnEdit = null;
            locOnDevice.close();
            locOnDevice = null;
            locSaved.close();
            locSaved = null;
            locCodeName = null;
            locLocalizedDescription = null;
            locKeyForParFile = null;
        }

        /// <summary>
        /// Each getter below returns an empty string, zero or null after close instead of the field
        /// value.
        /// </summary>
        public string codeName {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locCodeName;
            }
        }
        public string localizedDescription {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locLocalizedDescription;
            }
        }
        public string keyForParFile {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locKeyForParFile;
            }
        }
        public int maxItemsPerRecord {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locMaxItemsPerRecord;
            }
        }
        public Int64 maxSize {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locMaxSize;
            }
        }
        public int blockSize {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locBlockSize;
            }
        }
        public int fixedItemsPerRecord {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locFixedItemsPerRecord;
            }
        }
        public int fixedItemsSize {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locFixedItemsSize;
            }
        }
        public int configurableItemsPerRecord {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locConfigurableItemsPerRecord;
            }
        }
        public LogItems onEdit {
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locOnEdit;
            }
        }
        public LogItems onDevice { //do not modify directly this collection
            get {
                if (locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locOnDevice;
            }
        }

        /// <summary>
        /// Builds a log whose board-file keys all start with baseKey, e.g. baseKey "Event" reads
        /// "EventMaxItemsPerRecord", "EventMaxSize" and so on. Returns null, with the cause logged,
        /// when an argument or the LOGS section is missing, when MaxItemsPerRecord is absent or
        /// unparsable, or when a default item code is not in availableItems.
        /// </summary>
        public static Log fromBrdFile(BrdFileManager brdFileManager, string baseKey, string keyForParFile,
            LogItems availableItems, ErrorUtil errorMessages, Languages languages) {
            if (brdFileManager == null) {
                Logger.LogError("brdFileManager is null");
                return null;
            }
            if (availableItems == null) {
                Logger.LogError("availableItems is null");
                return null;
            }
            BrdFileSection section = brdFileManager.getSection("LOGS", false, errorMessages, languages);
            if (section == null) {
                return null;
            }
            // Optional key: when it is absent, getInfo returns -1 without logging, so a board that
            // does not define this log yields null quietly.
            double tempNumber = getInfo(section, baseKey + "MaxItemsPerRecord", false, -1.0);
            if (tempNumber < 0.0) {
                return null;
            }
            Log res = new Log(baseKey);
            res.locKeyForParFile = keyForParFile;
            res.locAvailableItems = availableItems;
            res.locMaxItemsPerRecord = (int)tempNumber;
            // MaxSize and FixedItems are mandatory and fall back to 0 with a logged error; BlkSize
            // is optional.
            res.locMaxSize = (Int64)getInfo(section, baseKey + "MaxSize", true, 0.0);
            res.locBlockSize = (int)getInfo(section, baseKey + "BlkSize", false, 0.0);
            res.locFixedItemsPerRecord = (int)getInfo(section, baseKey + "FixedItems", true, 0.0);
            // E.g. MaxItemsPerRecord 10 and FixedItems 3 give 7 configurable slots.
            res.locConfigurableItemsPerRecord = res.locMaxItemsPerRecord - res.locFixedItemsPerRecord;
            // Fixed item sizes are taken by position from the start of availableItems, e.g. two
            // fixed items of 4 and 2 bytes give 6, so availableItems needs at least FixedItems
            // entries.
            int locFixedItemsSize = 0;
            for (int i = 0; i < res.locFixedItemsPerRecord; i++) {
                locFixedItemsSize += res.locAvailableItems[i].sizeInBytes;
            }
            res.locFixedItemsSize = locFixedItemsSize;
            // Total number of default entries, counting the fixed ones.
            int localDefaultItems = (int)getInfo(section, baseKey + "DefNumItems", true, 0.0);
            // Default entries are numbered from 001; the first FixedItems of them fill
            // locFixedDefaultList, e.g. 'EventDefNumItem_001' with value 12 looks up code
            // 'LOGS_00012'.
            for (int i = 0; i < res.locFixedItemsPerRecord; i++) {
                string searchKey = baseKey + "DefNumItem_" + (i + 1).ToString("000");
                int defElement = (int)getInfo(section, searchKey, true, 0.0);
                string itemCode = "LOGS_" + defElement.ToString("00000");
                LogItem item = res.locAvailableItems[itemCode];
                if (item == null) {
                    Logger.LogError("Wrong key '" + searchKey + "'");
                    return null;
                }
                res.locFixedDefaultList.Add(item);
            }
            // The remaining entries up to DefNumItems, e.g. 004 to 006 with 3 fixed and 6
            // defaults, become the configurable defaults.
            for (int i = res.locFixedItemsPerRecord; i < localDefaultItems; i++) {
                string searchKey = baseKey + "DefNumItem_" + (i + 1).ToString("000");
                int defElement = (int)getInfo(section, searchKey, true, 0.0);
                string itemCode = "LOGS_" + defElement.ToString("00000");
                LogItem item = res.locAvailableItems[itemCode];
                if (item == null) {
                    Logger.LogError("Wrong key '" + searchKey + "'");
                    return null;
                }
                res.locDefaultList.Add(item);
            }
            ((Ilocalized)res).onLanguageChange(brdFileManager, languages, errorMessages);

            // The menu is named by codeName, which equals baseKey; the edit list then starts as a
            // copy of the configurable defaults.
            res.locMenu = new IO_Menu(res.codeName, brdFileManager, errorMessages, languages);
            ((IManage<LogItems>)res.locDefaultList).copyTo(res.locOnEdit);
            return res;
        }//fromBrdFile

        /// <summary>
        /// Reads a numeric entry from the section. A missing key returns defaultValue, logging only
        /// when mandatory; a present but unparsable value logs and returns -1 whatever defaultValue
        /// is.
        /// </summary>
        private static double getInfo(BrdFileSection brdFileSection, string key, bool mandatory, double defaultValue) {
            BrdFileEntry entry = null;
            if (brdFileSection.ContainsKey(key)) {
                entry = brdFileSection[key];
            }
            if (entry == null) {
                if (mandatory) {
                    Logger.LogError("missing key '" + key + "'");
                }
                return defaultValue;
            }
            double res = 0;
            if (!NumberUtil.TryParse(entry.value, out res)) {
                Logger.LogError("Wrong key '" + key + "'");
                return -1;
            }
            return res;
        }//getInfo

        /// <summary>
        /// Reinitialises the single menu object, binds it to this log and sets its trimmed title;
        /// charSets and connected are not read here.
        /// </summary>
        public IO_Menu updateMenu(CustomCharSets charSets, bool connected) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }
            locMenu.reinit();
            locMenu.underlyingItem = this;
            locMenu.log = this;
            locMenu.localizedDescription = locLocalizedDescription.Trim();
            return locMenu;
        }//updateMenu

        /// <summary>
        /// Makes the device list equal the configurable defaults, the same result as fromBynary
        /// with size 0.
        /// </summary>
        public void initDeviceAsDefault() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IManage<LogItems>)locDefaultList).copyTo(locOnDevice);
        }//initDeviceAsDefault

        /// <summary>
        /// Parses the text toParFile writes: a count followed by that many comma-separated item
        /// numbers, of which the leading fixed ones are skipped and the rest are looked up as
        /// 'LOGS_' codes into the edit list. E.g. with 2 fixed items, '4,1,2,17,30' skips 1 and 2
        /// and adds LOGS_00017 and LOGS_00030. Bad entries add the message to errorMessages and are
        /// skipped.
        /// </summary>
        public void fromParFile(string stringValue, DeviceConfiguration fileDevConf,
            ErrorUtil errorMessages, Languages languages) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (stringValue == null) {
                Logger.LogError(ERR_FIELD_NULL.Replace("%1", "stringValue"));
                return;
            }
            string msg = "";
            // Without languages, the message added for bad entries is an empty string.
            if (languages != null) {
                msg = languages.getMessage("MessagePar", "WrongValue").Replace("%1", stringValue);
            }
            string[] values = stringValue.Split(new Char[] { ',' });
            if (values.Length < 1) {
                if (errorMessages != null) {
                    errorMessages.Add(msg);
                }
                return;
            }
            // From here the previous edit selection is gone even if every entry proves invalid.
            locOnEdit.Clear();
            // The number of entries to skip follows the fixed count of the same-named log in
            // fileDevConf when it has one, otherwise this log's own.
            int fixedItemsPerRecord = this.locFixedItemsPerRecord;
            if(fileDevConf != null && fileDevConf.logs != null) {
                Log l = fileDevConf.logs[this.codeName];
                if(l != null) {
                    fixedItemsPerRecord = l.fixedItemsPerRecord;
                }
            }
            int nOfItems = 0;
            NumberUtil.TryParse(values[0], out nOfItems);
            // If the count promises more numbers than are present, e.g. '5,1,2' holds only 2, an
            // error is added and the count drops to values.Length - 1 = 2.
            if (values.Length < nOfItems + 1) {
                if (errorMessages != null) {
                    errorMessages.Add(msg);
                }
                nOfItems = values.Length - 1;
            }
            // i counts listed numbers starting after the fixed ones, and values[i + 1] skips the
            // count field; entries beyond locConfigurableItemsPerRecord accepted items are dropped
            // without a message.
            for (int i = fixedItemsPerRecord; i < nOfItems && this.locOnEdit.Count < this.locConfigurableItemsPerRecord; i++) {
                int index = -1;
                NumberUtil.TryParse(values[i + 1], out index);
                // Negative numbers are reported and skipped.
                if (index < 0) {
                    if (errorMessages != null) {
                        errorMessages.Add(msg);
                    }
                    continue;
                }
                string itemCode = "LOGS_" + index.ToString("00000");
                LogItem logItem = this.locAvailableItems[itemCode];
                if (logItem == null) {
                    if (errorMessages != null) {
                        errorMessages.Add(msg);
                    }
                    continue;
                }
                this.locOnEdit.Add(logItem);
            }
        }//fromParFile

        /// <summary>
        /// Writes fixed plus edit count, then the fixed default indexes, then the edit indexes,
        /// e.g. fixed [1,2] and edit [17] give '3,1,2,17'. fromParFile reads these numbers back as
        /// 'LOGS_' code numbers.
        /// </summary>
        public string toParFile() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            StringBuilder text = new StringBuilder();
            text.Append((this.locFixedItemsPerRecord + this.locOnEdit.Count).ToString());
            for (int i = 0; i < this.locFixedItemsPerRecord; i++) {
                text.Append(",");
                text.Append(this.locFixedDefaultList[i].internalIndex);
            }
            for (int i = 0; i < this.locOnEdit.Count; i++) {
                text.Append(",");
                text.Append(this.locOnEdit[i].internalIndex);
            }
            return text.ToString();
        }//toParFile

        /// <summary>
        /// Decodes a descriptor of 16-bit unsigned words at start into the device list: a count,
        /// then the fixed indexes, then the configurable ones. On every path but the closed one,
        /// start ends past the block and size is 0, so the caller can read the next block; size 0
        /// means no descriptor and loads the defaults.
        /// </summary>
        public void fromBynary(List<byte> data, ref int start, ref int size, bool bigEndian) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                size = 0;
                return;
            }
            if (size == 0) {
                ((IManage<LogItems>)this.locDefaultList).copyTo(this.locOnDevice);
                return;
            }
            // Cleared before validation, so a rejected block leaves the device list empty.
            this.locOnDevice.Clear();
            if (size < 2) {
                Logger.LogError("Wrong history descriptor size");
                start += size;
                size = 0;
                return;
            }
            int curPos = start;
            int nOfItems = BinaryUtil.getUnsignedInt(data, curPos, bigEndian); curPos += 2;
            // The block must hold the count word plus nOfItems words, e.g. 3 items need (3 + 1) <<
            // 1 = 8 bytes.
            if (size < ((nOfItems + 1) << 1)) {
                Logger.LogError("Wrong history descriptor size");
                start += size;
                size = 0;
                return;
            }
            if (nOfItems > this.locMaxItemsPerRecord) {
                Logger.LogError("Wrong history descriptor size");
                start += size;
                size = 0;
                return;
            }
            if (nOfItems < this.locFixedItemsPerRecord) {
                Logger.LogError("Missing elements in history descriptor");
                start += size;
                size = 0;
                return;
            }
            bool sameElements = true;
            // Each fixed word must equal the matching fixed default's internalIndex; nOfItems
            // drops once per fixed word so the next loop reads only the configurable rest, e.g.
            // count 5 with 2 fixed leaves 3.
            for (int i = 0; i < this.locFixedItemsPerRecord; i++) {
                int index = BinaryUtil.getUnsignedInt(data, curPos, bigEndian); curPos += 2;
                nOfItems--;
                if (index != this.locFixedDefaultList[i].internalIndex) {
                    sameElements = false;
                    break;
                }
            }
            if (!sameElements) {
                Logger.LogError("Wrong fixed elements in history descriptor");
                start += size;
                size = 0;
                return;
            }
            // Unknown item numbers are logged and skipped while the remaining ones are kept.
            for (int i = 0; i < nOfItems; i++) {
                int index = BinaryUtil.getUnsignedInt(data, curPos, bigEndian); curPos += 2;
                string itemCode = "LOGS_" + index.ToString("00000");
                LogItem logItem = this.locAvailableItems[itemCode];
                if (logItem == null) {
                    Logger.LogError("Wrong element with ID '" + index.ToString() + "' in history descriptor");
                    continue;
                }
                this.locOnDevice.Add(logItem);
            }
            start += size;
            size = 0;
        }//fromBynary

        /// <summary>
        /// Encodes the layout fromBynary reads into a buffer sized for a full record, (max + 1) * 2
        /// bytes, padding unused slots with 0. E.g. max 4, fixed [1] and edit [17] give the words
        /// 2, 1, 17, 0, 0, which is 10 bytes.
        /// </summary>
        public List<byte> toBynary(bool bigEndian) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }
            List<byte> res = ListOfByteUtil.createEmpty((this.locMaxItemsPerRecord + 1) << 1);
            int curPos = 0;
            int nOfItems = this.locFixedItemsPerRecord + this.locOnEdit.Count;
            BinaryUtil.setUnsignedInt(nOfItems, res, curPos, bigEndian); curPos += 2;
            for (int i = 0; i < this.locFixedItemsPerRecord; i++) {
                BinaryUtil.setUnsignedInt(this.locFixedDefaultList[i].internalIndex, res, curPos, bigEndian); curPos += 2;
            }
            for (int i = 0; i < this.locOnEdit.Count; i++) {
                BinaryUtil.setUnsignedInt(this.locOnEdit[i].internalIndex, res, curPos, bigEndian); curPos += 2;
            }
            // When the lists already fill the record, left is zero or less and nothing is padded.
            int left = this.locMaxItemsPerRecord - nOfItems;
            for (int i = 0; i < left; i++) {
                BinaryUtil.setUnsignedInt(0, res, curPos, bigEndian); curPos += 2;
            }
            return res;
        }//toBynary

        /// <summary>
        /// The description is the 'SystemMenus' message keyed by the log's code name.
        /// </summary>
        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if (brdFileManager == null) {
                Logger.LogError("No brdFileManager");
                return;
            }
            if (languages == null) {
                Logger.LogError("No brdFileManager");
                return;
            }
            locLocalizedDescription = languages.getMessage("SystemMenus", locCodeName);
        }

        void IValue.setToDefaultValue(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IManage<LogItems>)locDefaultList).copyTo(locOnEdit);
        }
        /// <summary>
        /// Minimum means no configurable items; the fixed items are still written on output.
        /// </summary>
        void IValue.setToMinimunValue(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locOnEdit.Clear();
        }
        /// <summary>
        /// Fills every configurable slot with the last available item, repeated.
        /// </summary>
        void IValue.setToMaximumValue(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locOnEdit.Clear();
            LogItem elem = this.locAvailableItems[this.locAvailableItems.Count - 1];
            for (int i = 0; i < this.locConfigurableItemsPerRecord; i++) {
                locOnEdit.Add(elem);
            }
        }
        /// <summary>
        /// Picks a random count up to locConfigurableItemsPerRecord, then random entries of
        /// locAvailableItems by position from locFixedItemsPerRecord up to Count - 1; the same item
        /// may be chosen more than once.
        /// </summary>
        void IValue.setToRandomValue(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locOnEdit.Clear();
            int items = (int)NumberUtil.random(0, locConfigurableItemsPerRecord);
            for (int i = 0; i < items; i++) {
                int id = (int)NumberUtil.random(locFixedItemsPerRecord, locAvailableItems.Count - 1);
                locOnEdit.Add(locAvailableItems[id]);
            }
        }
        /// <summary>
        /// Compares the edit list with the configurable defaults only.
        /// </summary>
        bool IValue.isDefault(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return ((IManage<LogItems>)locDefaultList).isEqualTo(locOnEdit);
        }

        /// <summary>
        /// Overwrites any pending edits with the device list.
        /// </summary>
        void IEditableItem.copyDeviceToEdit(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IManage<LogItems>)locOnDevice).copyTo(locOnEdit);
        }
        void IEditableItem.copyEditToSaved(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IManage<LogItems>)locOnEdit).copyTo(locSaved);
        }
        /// <summary>
        /// Edit against device; after close this reports a difference.
        /// </summary>
        bool IEditableItem.isDifferent() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return true;
            }
            return !((IManage<LogItems>)locOnEdit).isEqualTo(locOnDevice);
        }
        bool IEditableItem.isSaved() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return ((IManage<LogItems>)locOnEdit).isEqualTo(locSaved);
        }
        /// <summary>
        /// Only checks the closed state; a log is always enabled.
        /// </summary>
        void IEditableItem.setEnabled(bool value, bool setDefault, DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
            }
        }
        bool IEditableItem.isEnabled() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return true;
        }
        bool IEditableItem.isVisible(bool connected) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return true;
        }

        bool IIOItem.isFunAtDisabledValue() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return false;
        }
        bool IIOItem.isDifferent() {
            return ((IEditableItem)this).isDifferent();
        }
        /// <summary>
        /// Always Installer, with no closed check.
        /// </summary>
        ProtectionLevel IIOItem.getProtectionLevel() {
            return ProtectionLevel.Installer;
        }
        void IIOItem.setToDefaultValue(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IValue)this).setToDefaultValue(devConf);
        }
        void IIOItem.copyDeviceToEdit(DeviceConfiguration devConf) {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IEditableItem)this).copyDeviceToEdit(devConf);
        }

        string IResource.codeName() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            return locCodeName;
        }
        string IResource.description() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            return localizedDescription;
        }
        string IResource.shortDescription() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            return localizedDescription;
        }
        bool IResource.isEnabled() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Logs carry no numeric code, so this is 0.
        /// </summary>
        int IResource.numericCode() {
            if (locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return 0;
            }
            return 0;
        }

    }//Log
}//BoardPrg4.Biz
