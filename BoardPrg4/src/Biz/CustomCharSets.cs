/*
 * Converts between PC text characters and the byte codings a device uses for each character. A
 * CustomChar pairs one char with a byte sequence, and a CustomCharSet is an ordered list of them
 * for one language. CustomCharSets keys those lists by trimmed upper-case language name, with the
 * key "" as the default set. fromBrdFile fills the dictionary from a board file's CHARSETS
 * section, or builds a one-byte default set for codes 0 to 229 when the section is absent.
 * convertToDevice, convertFromDevice and checkValidForPC look each character up in the default set
 * first, then in the set for currentDeviceLanguage.
 */
using System.Collections.Generic;
using System.Text;
using BoardPrg4.Biz.Utility;

namespace BoardPrg4.Biz
{
    /// <summary>
    /// One mapping entry: a PC character and the byte sequence that represents it on the device;
    /// the coding may hold several bytes.
    /// </summary>
    public class CustomChar
    {

        /****************************************************************************
         * Fields
         ****************************************************************************/

        private char locStandardChar;
        /// <summary>
        /// Becomes null on close; the customCoding getter and ToString both log when it is null.
        /// </summary>
        private List<byte> locCustomCoding;
        private bool locClosing;

        private const string ERR_OBJECT_CLOSED = "'CustomChar' object already closed";
        private const string ERR_FIELD_NULL = "'%1' field is null";
        private const string ERR_INDEX_OUT_OF_RANGE = "Index out of range accessing field '%1'";

        /****************************************************************************
         * Public methods
         ****************************************************************************/

        public CustomChar(char standardChar, List<byte> customCoding)
        {
            locClosing = false;
            locStandardChar = standardChar;
            locCustomCoding = ListUtil<byte>.clone(customCoding);
        }

        public void close()
        {
            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;

            locCustomCoding = null;
        }

        public char standardChar
        {
            get
            {
                if (locClosing)
                {
                    BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                    return '\0';
                }
                return locStandardChar;
            }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so a caller that changes it alters this
        /// mapping; CustomCharSet.getCustomCoding hands out a clone instead.
        /// </summary>
        public List<byte> customCoding
        {
            get
            {
                if (locClosing)
                {
                    BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                if (locCustomCoding == null)
                {
                    BoardPrg4.GenericBiz.Logger.LogError(ERR_FIELD_NULL.Replace("%1", "locCustomCoding"));
                    return null;
                }
                return locCustomCoding;
            }
        }

        /// <summary>
        /// Formats as the quoted char followed by the hex bytes, e.g. 'A' with coding [65, 195]
        /// gives 'A' -&gt; 0x41 0xC3.
        /// </summary>
        public override string ToString()
        {
            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return base.ToString();
            }
            StringBuilder tmp = new StringBuilder();
            tmp.Append("'");
            tmp.Append(locStandardChar);
            tmp.Append("' ->");
            if (locCustomCoding == null)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_FIELD_NULL.Replace("%1", "locCustomCoding"));
            }
            else
            {
                for (int i = 0; i < locCustomCoding.Count; i++)
                {
                    tmp.Append(" 0x");
                    tmp.Append(locCustomCoding[i].ToString("X2"));
                }
            }
            return tmp.ToString();
        }

    } /* class CustomChar */

    /// <summary>
    /// Order matters because lookups return the first matching entry; a later entry with the same
    /// char or the same leading bytes is never reached.
    /// </summary>
    public class CustomCharSet : List<CustomChar>
    {
        private bool locClosing;
        private string locLangName;

        private const string ERR_OBJECT_CLOSED = "'CustomCharSet' object already closed";
        private const string ERR_FIELD_NULL = "'%1' field is null";
        private const string ERR_EMPTY_STRING = "Empty string for field '%1'";

        public CustomCharSet(string languageName)
        {
            locClosing = false;
            // A null name is logged and turned into "", which is also the key of the default set.
            if (languageName == null)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_EMPTY_STRING.Replace("%1", "locLangName"));
                languageName = "";
            }
            locLangName = languageName;
        }

        public void close()
        {
            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;
            // Safe for the getter, which returns "" once closed without reading this field.
            locLangName = null;
        }

        public string languageName
        {
            get
            {
                if (locClosing)
                {
                    BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locLangName;
            }
        }

        /// <summary>
        /// Linear scan; true when any entry maps this char, regardless of whether its coding is
        /// empty.
        /// </summary>
        public bool containsChar(char standardChar)
        {
            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            foreach (CustomChar cc in this)
            {
                if (cc.standardChar == standardChar)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a clone of the first matching entry's coding, or null when no entry maps the
        /// char, so null means "not in this set" and differs from an empty coding.
        /// </summary>
        public List<byte> getCustomCoding(char standardChar)
        {
            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }
            foreach (CustomChar cc in this)
            {
                if (cc.standardChar == standardChar)
                {
                    return ListUtil<byte>.clone(cc.customCoding);
                }
            }
            return null;
        }

        /// <summary>
        /// Tries entries in list order and accepts the first whose whole coding matches the bytes
        /// starting at offset, advancing offset by that coding's length. E.g. with 'A' -&gt; [0x41]
        /// and input [0x10, 0x41] at offset 1, the result is 'A' and offset becomes 2. A coding
        /// that would run past the end of the input counts as no match, and offset is left
        /// unchanged on failure.
        /// </summary>
        public bool getStandardChar(List<byte> customCoding, ref int offset, out char standardChar)
        {
            // The out parameter is assigned before any early return, so callers always get '\0' on
            // failure.
            standardChar = '\0';

            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            if (customCoding == null)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_FIELD_NULL.Replace("%1", "customCoding"));
                return false;
            }

            foreach (CustomChar cc in this)
            {
                int n = cc.customCoding.Count;
                bool matching = true;

                //Compare next bytes in 'customCoding' vs current char 'cc.customCoding'
                for (int j = 0; j < n; j++)
                {
                    // Position in the input being compared with byte j of the candidate coding.
                    int pos = offset + j;

                    //If reached end of 'customCoding' the current char is a partial match => try with next char
                    if (pos >= customCoding.Count)
                    {
                        matching = false;
                        break;
                    }

                    //If current char has different coding try with next char
                    if (customCoding[pos] != cc.customCoding[j])
                    {
                        matching = false;
                        break;
                    }
                }
                // Empty codings are never accepted, because a match that consumes no bytes would
                // leave offset unchanged and convertFromDevice would loop on the same position.
                if (matching && (n > 0))
                {
                    //Found a match in this char
                    standardChar = cc.standardChar;
                    //Advance offset
                    offset = offset + n;
                    return true;
                }
            }

            return false;
        }

        public override string ToString()
        {
            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return base.ToString();
            }
            return locLangName;
        }
    }

    /// <summary>
    /// Keys are the trimmed upper-case language names; the key "" holds the default set that every
    /// conversion consults first.
    /// </summary>
    public class CustomCharSets : Dictionary<string, CustomCharSet>
    {
        private bool locClosing;
        private string locCurrentDeviceLanguage;

        private const string ERR_OBJECT_CLOSED = "'CustomCharSet' object already closed";
        private const string ERR_FIELD_NULL = "'%1' field is null";
        private const string ERR_EMPTY_STRING = "Empty string for field '%1'";

        public CustomCharSets()
        {
            locClosing = false;
            locCurrentDeviceLanguage = "";
        }

        public void close()
        {
            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locCurrentDeviceLanguage = null;
            locClosing = true;
        }

        public string currentDeviceLanguage
        {
            get
            {
                if (locClosing)
                {
                    BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locCurrentDeviceLanguage;
            }
            set
            {
                if (locClosing)
                {
                    BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }
                // Same normalisation as the language field in fromBrdFile, so a name like " de "
                // finds the key "DE".
                locCurrentDeviceLanguage = value.Trim().ToUpper();
            }
        }

        /// <summary>
        /// Returns null only when brdFileManager is null; otherwise it returns a collection,
        /// possibly empty, with errors appended to errorMessages when it is not null.
        /// </summary>
        public static CustomCharSets fromBrdFile(BrdFileManager brdFileManager, ErrorUtil errorMessages, BoardPrg4.GenericBiz.Languages languages)
        {
            if (brdFileManager == null)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_FIELD_NULL.Replace("%1", "brdFileManager"));
                return null;
            }

            CustomCharSets ret = new CustomCharSets();
            // Set before loading, so the returned object already points at the UI's selected
            // language.
            ret.currentDeviceLanguage = languages.getSelectedLanguageName();
            // The section is fetched only to detect whether it exists and to name it in error
            // texts; the entries are read one key at a time below.
            BrdFileSection firstLoadedCharSection = brdFileManager.getSection("CHARSETS", false, errorMessages, languages);
            int row = 0;

            if (firstLoadedCharSection == null)
            {
                //Document does not have "CHARSETS" section => build default charSet
                CustomCharSet set = new CustomCharSet("");
                // Without a CHARSETS section each code 0 to 229 maps to the single byte of the
                // same value, e.g. 'A' (65) -> [0x41], including '\0', which convertFromDevice
                // treats as the end of the string.
                for (int c = 0; c <= 229; c++)
                {
                    char[] cc = { (char)c };
                    CustomChar newCustomChar = new CustomChar(cc[0], ListOfByteUtil.fromByteArray(new byte[] { (byte)cc[0] }));
                    set.Add(newCustomChar);
                }
                //Default CharSet = key as empty
                ret.Add("", set);
            }
            else
            {
                //Document has "CHARSETS" section => try to load from doc
                while (true)
                {
                    // Keys are read consecutively as CHAR_0000, CHAR_0001 and so on (row 12 gives
                    // CHAR_0012); the first missing number ends loading, so entries after a gap
                    // are never read.
                    string keyName = "CHAR_" + row.ToString("0000");
                    BrdFileEntry entry = brdFileManager.getEntry("CHARSETS", keyName, false, errorMessages, languages);
                    if (entry == null)
                    {
                        break; //No more entry to read
                    }

                    //Try to read this entry
                    string entryError = brdFileManager.formatError(languages, entry.row, "WrongKeyValue").Replace(
                            "%1", entry.key).Replace(
                            "%2", firstLoadedCharSection.name).Replace(
                            "%3", entry.value);
                    bool badEntry = false;

                    // An entry has the form language, "char", count, byte1 ... byteN; the first
                    // and last quotes bound the character field so that a quoted comma is not
                    // taken as a separator.
                    string value = entry.value;
                    int pos1 = value.IndexOf('\"');
                    int pos2 = value.LastIndexOf('\"');
                    if ((pos1 >= 0) && (pos2 >= 0))
                    {
                        List<string> splits = new List<string>();
                        int splitStart = 0;
                        // Splits on commas, jumping once past a comma that falls between the
                        // quotes. E.g. for IT, ",", 1, 44 the quotes are at 4 and 6, the comma at
                        // 5 is skipped, and the fields are "IT", " \",\"", " 1" and " 44".
                        while (true)
                        {
                            //Search next ','
                            int idx = value.IndexOf(',', splitStart);
                            //Skip ',' inside a quoted string
                            if ((idx >= pos1) && (idx <= pos2))
                            {
                                idx = value.IndexOf(',', idx + 1);
                            }
                            if (idx < 0)
                            {
                                splits.Add(value.Substring(splitStart));
                                break;
                            }
                            else
                            {
                                splits.Add(value.Substring(splitStart, idx - splitStart));
                                splitStart = idx + 1;
                            }
                        }

                        string[] readChar = splits.ToArray();
                        //Validate field[0]
                        if (readChar.Length >= 4)
                        {
                            // A language set is created and added on first sight, before the rest
                            // of the entry is checked, so a failing entry can still leave an empty
                            // set behind; an empty language field lands in the default "" set.
                            string language = readChar[0].Trim().ToUpper();
                            //Get 'langSet'
                            CustomCharSet langSet = null;
                            if (ret.ContainsKey(language))
                            {
                                langSet = ret[language];
                            }
                            else
                            {
                                langSet = new CustomCharSet(language);
                                ret.Add(langSet.languageName, langSet);
                            }

                            //Check quoted char
                            readChar[1] = readChar[1].Trim();
                            // After trimming, the field must start and end with a quote; the text
                            // between them supplies the char, and only its first character is
                            // kept.
                            if ((readChar[1][0] == '\"') && (readChar[1][readChar[1].Length - 1] == '\"'))
                            {
                                readChar[1] = readChar[1].Substring(1, readChar[1].Length - 2);
                                // A quoted empty string yields '\0', the char convertFromDevice
                                // stops at.
                                char standardChar = '\0';
                                if (readChar[1].Length > 0)
                                {
                                    standardChar = readChar[1][0];
                                }
                                //Validate field[2]
                                int n = 0;
                                if (NumberUtil.TryParse(readChar[2], out n))
                                {
                                    // The count n must not exceed the fields present: with n = 2,
                                    // at least five fields are needed (3 + 2), and any extra
                                    // fields are ignored.
                                    if (readChar.Length >= (3 + n))
                                    {
                                        List<byte> customCoding = new List<byte>();
                                        bool badCoding = false;
                                        for (int i = 0; i < n; i++)
                                        {
                                            byte b;
                                            if (!NumberUtil.TryParse(readChar[3 + i], out b))
                                            {
                                                badCoding = true;
                                                badEntry = true;
                                                break;
                                            }
                                            customCoding.Add(b);
                                        }

                                        // An entry with an unparsable byte adds nothing, and
                                        // badEntry then ends the whole load.
                                        if (!badCoding)
                                        {
                                            CustomChar newCustomChar = new CustomChar(standardChar, customCoding);
                                            langSet.Add(newCustomChar);
                                        }
                                    }
                                    else
                                    {
                                        //Not enough parameters in field[0]
                                        badEntry = true;
                                    }
                                }
                                else
                                {
                                    //Bad numeric value in field[2]
                                    badEntry = true;
                                }
                            }
                            else
                            {
                                //Check quoted character in field[1]
                                badEntry = true;
                            }
                        }
                        else
                        {
                            //Not enough parameters in field[0]
                            badEntry = true;
                        }
                    }
                    else
                    {
                        //Missing quoted character in entry
                        badEntry = true;
                    }
                    // Any malformed entry stops reading at that row; entries read before it stay
                    // loaded, and the error text is recorded only when an error list was supplied.
                    if (badEntry)
                    {
                        if ((entryError == null) || (errorMessages == null))
                        {
                            break;
                        }
                        errorMessages.Add(entryError);
                        break;
                    }

                    row++;
                }

                //If error and no CharSets found create an empty 'default' charSet
                if (ret.Count == 0)
                {
                    // Only an error is recorded here; the returned collection stays empty, so
                    // later lookups find neither a default nor a language set.
                    if (errorMessages != null)
                    {
                        errorMessages.Add(brdFileManager.formatError(languages, 0, "MissingKey").Replace("%1", "CHAR_").Replace("%2", "CHARSETS"));
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Encodes each char by looking it up in the default set first, then in the current
        /// language set, and appends its whole coding. Unknown chars are reported and skipped
        /// rather than encoded. Encoding stops before the first coding that would exceed maxbytes,
        /// so codings are never split. E.g. with 2-byte codings and maxbytes 5, two chars give 4
        /// bytes, the third would make 6, and the result holds 4 bytes. No terminator is appended.
        /// </summary>
        public List<byte> convertToDevice(string standardChars, int maxbytes, ErrorUtil errorMessages, BoardPrg4.GenericBiz.Languages languages)
        {
            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }

            if (standardChars == null)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_EMPTY_STRING.Replace("%1", "standardChars"));
                return null;
            }

            List<byte> ret = new List<byte>();

            //Get defaultChars and current language set
            CustomCharSet defaultSet = ContainsKey("") ? this[""] : null;
            CustomCharSet currLangSet = null;
            // The language set is optional; without one, only the default set is searched.
            if (ContainsKey(currentDeviceLanguage))
            {
                currLangSet = this[currentDeviceLanguage];
            }

            foreach (char standardChar in standardChars)
            {
                List<byte> customCoding = null;

                //Search 'standardChar' in defaultChars
                if (defaultSet != null)
                {
                    customCoding = defaultSet.getCustomCoding(standardChar);
                }

                //Search 'standardChar' into language set
                if (customCoding == null && currLangSet != null)
                {
                    customCoding = currLangSet.getCustomCoding(standardChar);
                }

                if (customCoding == null)
                {
                    // Without a languages object the unknown char is dropped silently: nothing is
                    // logged or added to errorMessages.
                    if (languages != null)
                    {
                        string err = languages.getMessage("Charset", "WrongChar").Replace(
                            "%1", standardChar.ToString());
                        BoardPrg4.GenericBiz.Logger.LogError(err);
                        if (errorMessages != null)
                        {
                            errorMessages.Add(err);
                        }
                    }
                }
                else
                {
                    //Check space available
                    if ((ret.Count + customCoding.Count) > maxbytes)
                    {
                        break;
                    }
                    //Append coding
                    ret = ListUtil<byte>.append(ret, customCoding);
                }
            }

            return ret;
        }

        /// <summary>
        /// Decodes from offset and leaves offset just past the consumed bytes, so a caller can
        /// continue from there. Reading stops after a decoded '\0', which is included in the
        /// result, after at least maxbytes bytes have been consumed by decoded chars (maxbytes
        /// &lt;= 0 means no limit), or at the end of the data. E.g. with the identity default set,
        /// [0x48, 0x69, 0x00, 0x41] from offset 0 gives "Hi\0" and offset 3.
        /// </summary>
        public string convertFromDevice(List<byte> customCoding, ref int offset, int maxbytes,
            ErrorUtil errorMessages, BoardPrg4.GenericBiz.Languages languages)
        {
            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }

            if (customCoding == null)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_FIELD_NULL.Replace("%1", "customCoding"));
                return null;
            }

            StringBuilder ret = new StringBuilder();

            //Get defaultChars and current language set
            CustomCharSet defaultSet = ContainsKey("") ? this[""] : null;
            CustomCharSet currLangSet = null;
            if (ContainsKey(locCurrentDeviceLanguage))
            {
                currLangSet = this[locCurrentDeviceLanguage];
            }

            int size = customCoding.Count;
            // For an empty list maxOffset is -1, so the loop never runs and the result is "".
            int maxOffset = size - 1;
            int startOffset = offset;

            while (offset <= maxOffset)
            {
                char standardChar = '\0';
                bool found = false;

                //Search 'customCoding' in defaultChars
                if (defaultSet != null)
                {
                    // The default set wins: when both sets match at this position, the language
                    // set is never consulted.
                    found = defaultSet.getStandardChar(customCoding, ref offset, out standardChar);
                }

                //Search 'customCoding' into language set
                if (!found && currLangSet != null)
                {
                    found = currLangSet.getStandardChar(customCoding, ref offset, out standardChar);
                }

                if (!found)
                {
                    if (languages != null)
                    {
                        string err = languages.getMessage("Charset", "WrongChar").Replace(
                            "%1", customCoding[offset].ToString("X2"));
                        if (errorMessages != null)
                        {
                            errorMessages.Add(err);
                        }
                        else
                        {
                            BoardPrg4.GenericBiz.Logger.LogError(err);
                        }
                    }
                    // An undecodable byte becomes '?' and is skipped one byte at a time; this path
                    // does not check the maxbytes limit.
                    ret.Append("?");
                    offset++;
                }
                else
                {
                    ret.Append(standardChar);
                    if (standardChar == '\0')
                    {
                        //Found string delimiter
                        break;
                    }
                    // Counts bytes consumed since the call started, so a multi-byte coding can
                    // overshoot. E.g. with maxbytes 2, a 3-byte coding decoded at start offset 1
                    // stops the loop at offset 4.
                    if ((maxbytes > 0) && ((offset - startOffset) >= maxbytes))
                    {
                        //Bytes reading limit reached
                        break;
                    }
                }
            }

            return ret.ToString();
        }

        /// <summary>
        /// Returns the text with every char that neither the default set nor the current language
        /// set contains replaced by '?', keeping the length unchanged. E.g. with only the 0 to 229
        /// default set, "a€b" becomes "a?b".
        /// </summary>
        public string checkValidForPC(string tobeChecked)
        {
            if (locClosing)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }

            if (tobeChecked == null)
            {
                BoardPrg4.GenericBiz.Logger.LogError(ERR_EMPTY_STRING.Replace("%1", "standardChars"));
                return null;
            }

            //Get defaultChars and current language set
            CustomCharSet defaultSet = ContainsKey("") ? this[""] : null;
            CustomCharSet currLangSet = null;
            if (ContainsKey(locCurrentDeviceLanguage))
            {
                currLangSet = this[locCurrentDeviceLanguage];
            }

            for (int i = 0; i < tobeChecked.Length; i++)
            {
                char standardChar = tobeChecked[i];
                bool found = false;

                //Search 'standardChar' in defaultChars
                if (defaultSet != null)
                {
                    found = defaultSet.containsChar(standardChar);
                }

                //Search 'standardChar' into language set
                if (!found && currLangSet != null)
                {
                    found = currLangSet.containsChar(standardChar);
                }

                if (!found)
                {
                    //Replace with '?'
                    string newStr = tobeChecked.Substring(0, i);
                    newStr += "?";
                    // When the replaced char is the last one, nothing follows it to append.
                    if (i < (tobeChecked.Length - 1))
                    {
                        newStr += tobeChecked.Substring(i + 1);
                    }
                    // The new string has the same length, so index i still lines up with the next
                    // character to check.
                    tobeChecked = newStr;
                }
            }

            return tobeChecked;
        }
    }
} /* namespace BoardPrg4.Biz */
