/*
 * Loads a sectioned key=value board file into a dictionary of sections keyed by section name, and
 * answers lookups on the result. parseBrdFile is the entry point. It reads every line and raises
 * the caller's software version from a MinimumFirmware line. It then builds the sections, dropping
 * entries whose version prefix excludes the current version or software mask. After that it
 * expands {n} macro references, merges missing texts from a matching common language file and
 * copies ENGLISH entries into every other configured language. getSection, getEntry, getEntries
 * and getMessage read the finished data, and formatError builds the localized text for every
 * reported problem. After close these accessors log an error and return null or empty results.
 */
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;
using System;
using System.Collections.Generic;
using System.IO;

namespace BoardPrg4.Biz
{
    // *****************************************************************
    // class BrdFileManager
    // *****************************************************************
    public class BrdFileManager : Dictionary<string, BrdFileSection>
    {
        /// <summary>
        /// Section names are the texts between brackets in header rows, and keys are the left side
        /// of key=value rows. Names ending in an underscore are used as prefixes, as KEY_MACRO is:
        /// it becomes MACRO_ plus a three-digit number during macro expansion.
        /// </summary>
        public const string SECT_CONFIG                             = "CONFIG";
        public const string KEY_MINIMUM_FIRMWARE                    = "MinimumFirmware";
        public const string KEY_FLASH_CMD_ERASE						= "FlashCmdErase";
		public const string KEY_FLASH_CMD_WRITE						= "FlashCmdWrite";
		public const string KEY_FLASH_CMD_EXIT						= "FlashCmdExit";
		public const string KEY_FLASH_STATUS_OK						= "FlashStatusOk";
		public const string KEY_CONFIG_FLASH_ENDIAN					= "FlashEndian";
        public const string KEY_FLASHMAXSIZE                        = "FlashMaxSize";
        public const string KEY_FLASHERASEDELAYMS                   = "FlashEraseDelayMs";
        public const string KEY_FLASHPROGDELAYMS                    = "FlashProgDelayMs";
        public const string KEY_CONFIG_FLASH_CONF_MODE 				= "FlashMode";
		public const string KEY_CONFIG_FLASH_REGFORSEQANSWER		= "AnyFlashRegForSeqAnswer";
		public const string KEY_CONFIG_FLASH_REGFORSEQSTATUS		= "AnyFlashRegForSeqStatus";
		public const string KEY_CONFIG_FLASH_REGFORSTATUS		    = "AnyFlashRegForStatus";
		public const string KEY_CONFIG_FLASH_REGFORTYPEOFDATA		= "AnyFlashRegForTypeOfData";
		public const string KEY_CONFIG_FLASH_REGFORADDRESS		    = "AnyFlashRegForAddress";
		public const string KEY_CONFIG_FLASH_REGFORDATA		        = "AnyFlashRegForData";
		public const string KEY_CONFIG_FLASH_MAXREGSFORDATA		    = "AnyFlashMaxRegsForData";
		public const string KEY_CONFIG_FLASH_REGFORCMD		        = "AnyFlashRegForCmd";
        public const string KEY_CONFIG_FLASH_REGFORINFO              = "AnyFlashRegForInfo";
        public const string KEY_CONFIG_FLASH_TOD_LANG                = "AnyFlashTypeLang";
		public const string KEY_CONFIG_FLASH_TOD_FILES               = "AnyFlashTypeFiles";
		public const string KEY_CONFIG_FLASH_CONF_REGFORSEQANSWER	= "FlashRegForSeqAnswer";
		public const string KEY_CONFIG_FLASH_CONF_REGFORSEQSTATUS	= "FlashRegForSeqStatus";
		public const string KEY_CONFIG_FLASH_CONF_REGFORSTATUS		= "FlashRegForStatus";
		public const string KEY_CONFIG_FLASH_CONF_REGFORADDRESS		= "FlashRegForAddress";
		public const string KEY_CONFIG_FLASH_CONF_REGFORDATA		= "FlashRegForData";
		public const string KEY_CONFIG_FLASH_CONF_MAXREGSFORDATA	= "FlashMaxRegsForData";
		public const string KEY_CONFIG_FLASH_CONF_REGFORCMD		    = "FlashRegForCmd";
		public const string KEY_CONFIG_MBUS_MSWF                    = "MostSignificanWordFirst";
        public const string KEY_CONFIG_MAX_REGS                     = "MaxNumberOfRegister";
        public const string KEY_CONFIG_COMM_PWD_ENABLE              = "SupportLoginFrom";
        public const string KEY_CONFIG_COMM_PWD_FIRST_REG           = "LoginFirstReg";
        public const string KEY_CONFIG_COMM_PWD_NUM_REGS            = "LoginNumRegs";
        public const string KEY_CONFIG_PARAM_PROT_FROM              = "ParametersProtectedFrom";
        public const string KEY_CONFIG_ACCESS_LEVEL_REG             = "AccessLevel";
        public const string KEY_CONFIG_ACCESS_CODE_REG              = "AccessCode";
        public const string KEY_CONFIG_SN_ENABLE                    = "HasSerialNumber";
        public const string KEY_CONFIG_SN_FIRST_REG                 = "SerialNumberFirstReg";
        public const string KEY_CONFIG_SN_NUM_REGS                  = "SerialNumberNumRegs";
        public const string KEY_CONFIG_SN_REL_PARAM                 = "PlantNameParameter";
        public const string KEY_CONFIG_PLC_REGFORSEQANSWER          = "PlcRegForSeqAnswer";
		public const string KEY_CONFIG_PLC_REGFORSEQSTATUS          = "PlcRegForSeqStatus";
		public const string KEY_CONFIG_PLC_REGFORSTATUS             = "PlcRegForStatus";
		public const string KEY_CONFIG_PLC_REGFORADDRESS            = "PlcRegForAddress";
		public const string KEY_CONFIG_PLC_REGFORDATA               = "PlcRegForData";
		public const string KEY_CONFIG_PLC_MAXREGSFORDATA           = "PlcMaxRegsForData";
		public const string KEY_CONFIG_PLC_REGFORCMD                = "PlcRegForCmd";
        public const string KEY_CLOCK_S                             = "SecondsRegister";
        public const string KEY_CLOCK_N                             = "MinutesRegister";
        public const string KEY_CLOCK_H                             = "HoursRegister";
        public const string KEY_CLOCK_D                             = "DayOfMonthRegister";
        public const string KEY_CLOCK_W                             = "DayOfWeekRegister";
        public const string KEY_CLOCK_M                             = "MonthRegister";
        public const string KEY_CLOCK_Y                             = "YearRegister";
        public const string SECT_EXTLANG                            = "EXT_LANG";
        public const string SECT_MACROS                             = "MACROS";
        /// <summary>
        /// Prefix completed by a zero-padded three-digit number, so {5} in a value looks up
        /// MACRO_005 in the MACROS section.
        /// </summary>
        public const string KEY_MACRO                               = "MACRO_";
        public const string SECT_HIDINGS                            = "HIDINGS";
        public const string KEY_HIDING                              = "HIDING_";
        public const string SECT_COUNTERS                           = "COUNTERS";
        public const string SECT_FILES                              = "FILES";
        public const string SECT_FILES101                           = "FILES_101";
        public const string KEY_FILES101_MGMT_MODE                  = "FilesTableManagementMode";
        public const string KEY_FILES101_FLASH_SIZE                 = "FlashSizeForFiles";        
        public const string SECT_PARAMETERS                         = "PARAMETERS";
        public const string SECT_ALTCONF                            = "STORES";
        public const string SECT_UNITS                              = "UNITS";
        public const string SECT_EXPANSIONS                         = "EXPANSIONS";
        public const string KEY_EXP_USEDCAN                         = "CanForExpansion";
        public const string KEY_EXP_NUM_DITELS                      = "NumberOfDitels";
        public const string KEY_EXP_NUM_DITEMPS                     = "NumberOfDitemp";
        public const string KEY_EXP_NUM_DIVITS                      = "NumberOfDivit";
        public const string KEY_EXP_NUM_DANOUTS                     = "NumberOfDanout";
        public const string KEY_EXP_NUM_DPROS                       = "NumberOfDpro";
        public const string SECT_DI_SW                              = "DI_SW_FUNCTIONS";
        public const string SECT_DI                                 = "DI";
        public const string KEY_DI_CONTROLLER                       = "DI_CONTROLLER_";
        public const string KEY_DI_VIRTUAL                          = "DI_VIRTUAL_";
        public const string KEY_DI_DITEL                            = "DI_DITEL_";
        public const string SECT_DO_SW                              = "DO_SW_FUNCTIONS";
        public const string SECT_DO                                 = "DO";
        public const string KEY_DO_CONTROLLER                       = "DO_CONTROLLER_";
        public const string KEY_DO_DITEL                            = "DO_DITEL_";
        public const string SECT_AI_HW                              = "AI_HW_FUNCTIONS";
        public const string SECT_AI_SW                              = "AI_SW_FUNCTIONS";
        public const string SECT_AI                                 = "AI";
        public const string KEY_AI_CONTROLLER                       = "AI_CONTROLLER_";
        public const string KEY_AI_VIRTUAL                          = "AI_VIRTUAL_";
        public const string KEY_AI_DITEMP                           = "AI_DITEMP_";
        public const string KEY_AI_DIVIT                            = "AI_DIVIT_";
        public const string SECT_AO_HW                              = "AO_HW_FUNCTIONS";
        public const string SECT_AO_SW                              = "AO_SW_FUNCTIONS";
        public const string SECT_AO                                 = "AO";
        public const string KEY_AO_CONTROLLER                       = "AO_CONTROLLER_";
        public const string KEY_AO_DANOUT                           = "AO_DANOUT_";
        public const string SECT_ALARMS                             = "ALARMS";
        public const string KEY_ALARM                               = "AL_";
        public const string SECT_STATUSES                           = "STATUSES";
        public const string KEY_STATUS                              = "ST_";
        public const string SECT_CALENDARS                          = "CALENDARS";
        public const string KEY_CALENDAR                            = "CAL_";
        public const string SECT_TIMERS                             = "TIMERS";
        public const string KEY_TIMER                               = "TIM_";
		public const string MEASURES                                = "MEASURES";
        public const string SECT_PLC                                = "PLC";
        public const string KEY_PLC_NUMSP                           = "NumberOfSP";
        public const string KEY_PLC_FIRSTSPPARAM                    = "FirstSPParameterNumber";
        public const string SECT_LOGS                               = "LOGS";
        public const string KEY_LOG                                 = "LOGS_";
        public const string KEY_LOG_EVENT                           = "Event";
        public const string KEY_LOG_TREND                           = "Trend";
        public const string KEY_LOG_TRIGGER                         = "Trigger";
        public const string KEY_LOG_MAX_SIZE_BYTES                  = "MaxSize";
        public const string KEY_LOG_BLOCK_SIZE_BYTES                = "BlkSize";
        public const string KEY_LOG_MAX_ITEMS_PER_RECORD            = "MaxItemsPerRecord";
        public const string KEY_LOG_FIXED_ITEMS                     = "FixedItems";
        public const string KEY_LOG_DEF_NUM_ITEMS                   = "DefNumItems";
        public const string KEY_LOG_DEF_ITEM                        = "DefNumItem_";
        public const string KEY_PAR_EVENT                           = "EVENTS";
        public const string KEY_PAR_TREND                           = "TRENDS";
        public const string KEY_PAR_TRIGGER                         = "TRIGGER";
        public const string SECT_CHARSETS                           = "CHARSETS";
        public const string KEY_CHARSET                             = "CHAR_";
        public const string SECT_LANGUAGES                          = "LANGUAGES";
        /// <summary>
        /// Key in the LANGUAGES section whose value names the common language file to merge missing
        /// texts from.
        /// </summary>
        public const string KEY_MASTER_FILE                         = "MasterFile";

        private const string ERR_OBJECT_CLOSED = "'BrdFileManager' object already closed";

        // **************************************************
        // Constructor
        // **************************************************
        public BrdFileManager()
        {
            locClosing = false;
            locFilename = "";
        }

        // **************************************************
        // Close
        // **************************************************
        public void close()
        {
            // A second close only logs and returns, so sections are never closed twice.
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }

            locClosing = true;

            // Each section is closed before the dictionary is cleared, so no section stays
            // reachable after closing.
            foreach (BrdFileSection brdFileSection in this.Values)
            {
                brdFileSection.close();
            }
            this.Clear();

            locFilename = null;
        }

        /// <summary>
        /// Set by close. Every public accessor except formatError checks it and returns null or an
        /// empty value once it is set.
        /// </summary>
        private bool locClosing;
        /// <summary>
        /// Holds only the file name without its directory; formatError puts it into every error
        /// text.
        /// </summary>
        private string locFilename;


        // **************************************************
        // filename
        // **************************************************
        public string filename
        {
            get
            {
                // Returns an empty string after close, while close itself sets the field to null.
                if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; }
                return locFilename;
            }
        }

        // **************************************************
        // parseBrdFile
        // parse .brd file
        // **************************************************
        public static BrdFileManager parseBrdFile(string filename,int softwareMask,ref int softwareVersion,CommonLanguages commonLanguages,ErrorUtil errorMessages,Languages languages)
        {
            BrdFileManager brdFileManager = new BrdFileManager();
            if (filename == null)
            {
                Logger.LogError("Filename '%1' is null".Replace("filename",filename));
                return null;
            }

            // Get filename
            brdFileManager.locFilename = Path.GetFileName(filename);

            // Open file
            string[] rows = null;
            // Any read failure is swallowed and leaves rows null. This is reported as ErrorReading
            // with row 0, so the text has no line reference.
            try
            {
                rows = File.ReadAllLines(filename);
            }
            catch (Exception) { }
            if (rows == null)
            {
                if (errorMessages != null) errorMessages.Add(brdFileManager.formatError(languages,0, "ErrorReading"));
                return null;
            }

            // Check for minimum software version
            foreach(string key in rows)
            {
                // Only the first row that begins with MinimumFirmware is used, in any section and
                // untrimmed, so an indented line does not match. The version is only raised: 3
                // with MinimumFirmware=5 becomes 5, while 7 stays 7. A malformed value ends the
                // scan with no change.
                if (key.StartsWith(KEY_MINIMUM_FIRMWARE))
                {
                    string[] entry = StringUtil.splitOnFirstEqual(key);
                    if (entry.Length < 2) break;
                    int swv = 0;
                    if (!NumberUtil.TryParse(entry[1],out swv)) break;
                    if (softwareVersion < swv) softwareVersion = swv;
                    break;
                }
            }

            // Parse rows

            BrdFileSection brdFileSection = null;
            // Counts every physical line, including blank and comment rows, so it is the 1-based
            // line number shown in errors.
            int row = 0;

            foreach(string rowString in rows)
            {
                row++;
                string rs = rowString.Trim();

                if (rs.Equals("")) continue;            // empty row
                // Only a semicolon as the first non-blank character marks a comment; a semicolon
                // later in a row stays part of the value.
                if (rs.IndexOf(';') == 0) continue;     // comment row

                // The text between the brackets becomes the section name as written, with no
                // trimming or case change.
                if (rs.StartsWith("[") && rs.EndsWith("]"))
                {
                    // New section
                    brdFileSection = new BrdFileSection(rs.Substring(1, rs.Length - 2));
                    // Add throws on a name already present. The duplicate is reported and the
                    // current section becomes null, so the following rows are reported as
                    // KeyOutOfSection until the next valid header, instead of being merged into
                    // the first section.
                    try
                    {
                        brdFileManager.Add(brdFileSection.name, brdFileSection);
                    }
                    catch (Exception)
                    {
                        if (errorMessages != null) errorMessages.Add(brdFileManager.formatError(languages,row, "DuplicatedSection").Replace("%1", brdFileSection.name));
                        brdFileSection = null;
                    }
                    continue;
                }

                // Key/Value
                {
                    string[] item = StringUtil.splitOnFirstEqual(rs);
                    // A row that does not split into a key and a value is reported as
                    // WrongKeyValue, with its section and text, and skipped.
                    if (item.Length < 2)
                    {
                        if (errorMessages != null) errorMessages.Add(brdFileManager.formatError(languages,row, "WrongKeyValue").Replace("%1", item[0]).Replace("%2", brdFileSection != null ? brdFileSection.name : "").Replace("%3", rs));
                        continue;
                    }
                    string key = item[0].Trim();
                    string val = item[1].Trim();

                    // Rows before the first header, or after a duplicated header, belong to no
                    // section and are reported rather than stored.
                    if (brdFileSection == null)
                    {
                        if (errorMessages != null) errorMessages.Add(brdFileManager.formatError(languages, row, "KeyOutOfSection").Replace("%1", key));
                        continue;
                    }

                    // Filtering for software version

                    string[] select = val.Split(new char[] { ','} );
                    bool ignore = false;
                    // A version prefix min,max,mask counts only when the value has at least three
                    // comma fields and all three parse as non-negative numbers. Example with
                    // softwareVersion 4 and softwareMask 1: '2,999,3,A,B' passes, because 4 lies
                    // in 2..unbounded and 3 & 1 is nonzero, and stores 'A,B'. '5,9,3,A' is dropped
                    // because 4 < 5.
                    if (select.Length >= 3)
                    {
                        int firstValue = 0;
                        int minSoftwareVersion;
                        // A field that does not parse becomes -1, which marks it as not part of a
                        // version prefix.
                        if(!NumberUtil.TryParse(select[0],out minSoftwareVersion)) minSoftwareVersion = -1;
                        int maxSoftwareVersion;
                        if (!NumberUtil.TryParse(select[1], out maxSoftwareVersion)) maxSoftwareVersion = -1;
                        else if (maxSoftwareVersion >= 999) maxSoftwareVersion = int.MaxValue;
                        int validMask;
                        if (!NumberUtil.TryParse(select[2], out validMask)) validMask = -1;

                        if (minSoftwareVersion >= 0 && maxSoftwareVersion >= 0 && validMask >= 0)
                        {
                            firstValue = 3;
                            if (softwareVersion < minSoftwareVersion) ignore = true;
                            if (softwareVersion > maxSoftwareVersion) ignore = true;
                            if ((validMask & softwareMask) == 0) ignore = true;
                        }
                        else if (minSoftwareVersion >= 0 || maxSoftwareVersion >= 0 || validMask >= 0)
                        {
                            // When only some of the three leading fields are numeric, the row is
                            // reported as WrongKeyVersion but kept with its full value, since
                            // firstValue stays 0.
                            if (errorMessages != null) errorMessages.Add(brdFileManager.formatError(languages, row, "WrongKeyVersion").Replace("%1", key).Replace("%2", brdFileSection.name).Replace("%3", rs));
                        }

                        // The value is rebuilt by joining the fields after the prefix with commas.
                        // With firstValue 0 this restores the original text. A value made only of
                        // the three prefix fields becomes empty.
                        if (!ignore)
                        {
                            val = "";
                            if (select.Length > firstValue)
                            {
                                for (int i = firstValue; i < select.Length; i++)
                                {
                                    val += select[i] + ",";
                                }
                                val = val.Substring(0, val.Length - 1);     // last char is ','
                            }
                        }
                    }

                    // Add item
                    if (!ignore)
                    {
                        try
                        {
                            // Any exception from addItem is reported as DuplicatedKey, with the
                            // key and section name.
                            brdFileSection.addItem(row, key, val, brdFileManager, errorMessages, languages);
                        }
                        catch (Exception)
                        {
                            if (errorMessages != null) errorMessages.Add(brdFileManager.formatError(languages, row, "DuplicatedKey").Replace("%1", key).Replace("%2", brdFileSection.name));
                        }
                    }
                }
            }

            // Replace {n} macro references with corresponding [MACROS] item value
            BrdFileSection brdMacros = brdFileManager.getSection(BrdFileManager.SECT_MACROS, false, errorMessages, languages);
            // Expansion runs after all rows are read, so a reference may point to a macro defined
            // later in the file. MACROS itself is skipped.
            if (brdMacros != null)
            {
                foreach (BrdFileSection bs in brdFileManager.Values)
                {
                    if (bs.name.Equals(BrdFileManager.SECT_MACROS)) continue;
                    foreach (BrdFileEntry bf in bs.Values)
                    {
                        string valueString = bf.value;
                        // Values holding the {CRLF} marker are trimmed first. The marker is not a
                        // number, so the scan below leaves it in place.
                        if (valueString.Contains("{CRLF}")) valueString = valueString.Trim();
                        int search = 0;
                        while (true)
                        {
                            int index = valueString.IndexOf("{", search);
                            if (index < 0) break;
                            int indexEnd = valueString.IndexOf("}", index);
                            if (indexEnd < 0) break;
                            // An empty pair '{}' is skipped by moving the search start one
                            // character on.
                            if (indexEnd <= index + 1)
                            {
                                search = index + 1;
                                continue;
                            }
                            int subIndex = 0;
                            // Only braces around an integer form a macro reference; any other text
                            // in braces stays as written.
                            if (!int.TryParse(valueString.Substring(index + 1,indexEnd - 1 - index), out subIndex))
                            {
                                search = index + 1;
                                continue;
                            }
                            // The number is zero-padded to three digits: {7} looks up MACRO_007
                            // and {12} looks up MACRO_012.
                            string searchKey = KEY_MACRO + subIndex.ToString("000");
                            if (!brdMacros.ContainsKey(searchKey))
                            {
                                search = index + 1;
                                // A missing macro is reported without a line number, and the
                                // reference text is left in the value.
                                if (errorMessages != null) errorMessages.Add(brdFileManager.formatError(languages,0, "MissingKey").Replace("%1", searchKey).Replace("%2", brdMacros.name));
                                continue;
                            }
                            BrdFileEntry brdSearch = brdMacros[searchKey];
                            // After each substitution the scan restarts at 0, so references inside
                            // the inserted text are expanded too. Example: 'a{1}b' with
                            // MACRO_001=x{2} and MACRO_002=y becomes 'ax{2}b' and then 'axyb'.
                            valueString = valueString.Substring(0, index) + brdSearch.value + valueString.Substring(indexEnd + 1);
                            search = 0;
                        }
                        // The entry is written back only when expansion changed the text.
                        if (!bf.value.Equals(valueString)) bf.value = valueString;
                    }
                }
            }

            // Add missing translations from common languages
            if (commonLanguages != null)
            {
                // LANGUAGES is requested as mandatory, so its absence is reported. The merge also
                // needs a MasterFile entry naming one of the common language files.
                BrdFileSection brdLanguages = brdFileManager.getSection(BrdFileManager.SECT_LANGUAGES, true, errorMessages, languages);
                if (brdLanguages != null)
                {
                    BrdFileEntry brdMasterFile = brdLanguages[BrdFileManager.KEY_MASTER_FILE];
                    if (brdMasterFile != null)
                    {
                        string mfn = brdMasterFile.value.Trim();
                        foreach (IniFileManager messages in commonLanguages)
                        {
                            string fn = messages.name.Trim();
                            // File names are compared ignoring case, and only the first matching
                            // file is merged because the loop breaks after it.
                            if (string.Compare(fn, mfn, true) == 0)
                            {
                                foreach(IniFileSection section in messages.items.Values)
                                {
                                    // Section names from the common file are upper-cased, matching
                                    // the upper-cased lookup in getMessage and the language names
                                    // used below.
                                    string sectionName = section.name.ToUpper();
                                    BrdFileSection brdSection = brdFileManager.getSection(sectionName, false, errorMessages, languages);
                                    if(brdSection == null)
                                    {
                                        brdSection = new BrdFileSection(sectionName);
                                        brdFileManager.Add(sectionName, brdSection);
                                    }
                                    foreach(IniFileEntry entry in section.items.Values)
                                    {
                                        BrdFileEntry brdEntry = brdSection[entry.key];
                                        // Keys already present in the board file are kept; only
                                        // missing keys are added, with row 0 because they come
                                        // from no line of this file. These entries are added after
                                        // macro expansion, so their values are not expanded.
                                        if (brdEntry == null)
                                        {
                                            brdEntry = new BrdFileEntry(0, entry.key, entry.item);
                                            brdSection.Add(entry.key, brdEntry);
                                        }
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
            }

            // Fill languages with ENGLISH
            BrdFileSection brdEnglish = brdFileManager.getSection("ENGLISH", true, errorMessages, languages);
            // This runs after the common-language merge, so ENGLISH fills only keys still missing
            // in each language, and its texts may include ones merged from the common file.
            // ENGLISH is mandatory, so its absence is reported and nothing is copied.
            if (brdEnglish != null && languages != null)
            {
                for (int i = 0; i < languages.getNumberOfLanguages(); i++)
                {
                    string languageName = languages.getLanguageName(i).Trim().ToUpper();
                    // English is the source and is skipped. Every other configured language gets a
                    // section, created empty if the file has none.
                    if (languageName.Equals("ENGLISH")) continue;
                    BrdFileSection brdSection = brdFileManager.getSection(languageName, false, errorMessages, languages);
                    if (brdSection == null)
                    {
                        brdSection = new BrdFileSection(languageName);
                        brdFileManager.Add(languageName, brdSection);
                    }
                    foreach (BrdFileEntry entry in brdEnglish.Values)
                    {
                        BrdFileEntry brdEntry = brdSection[entry.key];
                        if (brdEntry == null)
                        {
                            // Copies the English value, already macro-expanded, with row 0.
                            brdEntry = new BrdFileEntry(0, entry.key, entry.value);
                            brdSection.Add(entry.key, brdEntry);
                        }
                    }
                }
            }

            // The method returns null only for a null file name or an unreadable file. Every other
            // problem is added to errorMessages and parsing continues.
            return brdFileManager;
        }

        // **************************************************
        // getSection
        // get one section
        // **************************************************
        public BrdFileSection getSection(string section, bool mandatory, ErrorUtil errorMessages, Languages languages)
        {
            // After close, returns null for any name.
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return null; }

            // Find the section
            if (!ContainsKey(section))
            {
                // A missing section is logged and reported only when it is mandatory and languages
                // is given. Otherwise null is returned silently, so optional sections can be
                // probed without errors.
                if (mandatory && languages != null)
                {
                    string message = formatError(languages,0, "MissingSection").Replace("%1", section);
                    if (errorMessages != null) errorMessages.Add(message);
                    Logger.LogError(message);
                }
                return null;
            }
            return this[section];
        }

        // **************************************************
        // getEntry
        // get one entry
        // **************************************************
        public BrdFileEntry getEntry(string section, string key, bool mandatory, ErrorUtil errorMessages, Languages languages)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return null; }

            // The section lookup uses the same mandatory flag, so a missing section is reported
            // there and not again as a missing key.
            BrdFileSection bs = getSection(section, mandatory,errorMessages,languages);
            if (bs == null) return null;

            // Find the entry
            BrdFileEntry entry = null;
            // An exception from the section indexer is treated the same as an absent key.
            try
            {
                entry = bs[key];
            } catch (Exception) { }
            if (entry == null)
            {
                if (mandatory && languages != null)
                {
                    // In the MissingKey text %1 is the key and %2 the section; row 0 leaves out
                    // the line reference.
                    string message = formatError(languages,0, "MissingKey").Replace("%2", section).Replace("%1", key);
                    if (errorMessages != null) errorMessages.Add(message);
                    Logger.LogError(message);
                }
                return null;
            }
            return entry;
        }

        // **************************************************
        // getEntries
        // get entries starting with specific key
        // **************************************************
        public List<BrdFileEntry> getEntries(string section, string startsWith, ErrorUtil errorMessages, Languages languages)
        {
            List<BrdFileEntry> entries = new List<BrdFileEntry>();
            // Never returns null: a closed manager or a missing section yields an empty list.
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return entries; }

            // The section is always requested as mandatory, so its absence is reported even though
            // an empty list is returned.
            BrdFileSection bs = getSection(section, true, errorMessages, languages);
            if (bs == null) return entries;
            foreach (BrdFileEntry entry in bs.Values)
            {
                // Keys are matched by prefix, so AL_ picks AL_1 and AL_20 but not XAL_1. Order
                // follows the section's own enumeration.
                if (!entry.key.StartsWith(startsWith)) continue;
                entries.Add(entry);
            }
            return entries;
        }

        // **************************************************
        // formatError
        // format error
        // **************************************************
        public string formatError(Languages languages,int row, string messageKey)
        {
            // Without languages no template can be looked up, so the result is an empty string.
            if (languages == null) return "";
            // The ErrorIn template gets the file name as %1, the AtLine fragment as %2 and the
            // specific message as %3. Callers then fill the %1, %2 or %3 left inside that specific
            // message. Example: row 12 puts '12' into AtLine, while row 0 leaves %2 empty.
            string baseMessage = languages.getMessage("MessageBrd","ErrorIn").Replace("%1", locFilename);
            string lineMessage = "";
            if (row > 0)
            {
                lineMessage = languages.getMessage("MessageBrd","AtLine").Replace("%1", row.ToString());
            }
            baseMessage = baseMessage.Replace("%2", lineMessage);
            string errorMessage = "";
            if (messageKey != null)
            {
                errorMessage = languages.getMessage("MessageBrd",messageKey);
            }
            return baseMessage.Replace("%3",errorMessage);
        }

        // **************************************************
        // getMessage
        // **************************************************
        public string getMessage(Languages languages, string key, bool mandatory, ErrorUtil errorMessages)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; }

            string languageName = "";
            // The selected language name is upper-cased to find its section, matching the
            // upper-cased language sections that parseBrdFile creates.
            if (languages != null) languageName = languages.getSelectedLanguageName();
            if (ContainsKey(languageName.ToUpper()))
            {
                BrdFileSection bs = this[languageName.ToUpper()];
                if (bs.ContainsKey(key))
                {
                    BrdFileEntry be = bs[key];
                    if (be != null)
                    {
                        return be.value;
                    }
                }
            }
            // A missing key yields an empty string. Only a mandatory lookup logs it and reports
            // MissingMessage with the key and language name.
            if (mandatory)
            {
                Logger.LogError("No key '" + key + "'");
                if (languages != null && errorMessages != null) errorMessages.Add(languages.getMessage("MessageBrd","MissingMessage").Replace("%1", key).Replace("%2", languageName));
            }
            return "";
        }
    }
}
