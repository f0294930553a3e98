/*
 * Describes one analog-output software function parsed from a key of the "AO_SW_FUNCTIONS"
 * section. The comma-separated value gives a category, a measurement unit and a curve flag. It may
 * then give one reverse parameter and two direct-scaling parameters, which are resolved to
 * Parameter objects through the given Parameters collection. fromBrdFile alone fills the fields
 * and rejects the whole entry with null if any field is malformed. The description is looked up by
 * code name through onLanguageChange, and close drops all references once.
 */
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;
using System;

namespace BoardPrg4.Biz
{
    public class AO_SoftwareFunction : Ilocalized
    {
        /// <summary>
        /// Once set by close, the getters log and return "", false or null instead of field values.
        /// </summary>
        private bool locClosing;

        private string locCodeName;
        private string locLocalizedDescription;
        private string locCategory;
        private string locMeasurementUnit;
        private bool locSupportsCurve;

        /// <summary>
        /// These stay null unless the value has enough fields: the reverse parameter needs at least
        /// 4 and the scaling pair at least 6.
        /// </summary>
        private Parameter locReverseParam;
        private Parameter locDirectScaling1Param;
        private Parameter locDirectScaling2Param;

        private const string ERR_OBJECT_CLOSED = "'AO_SoftwareFunction' object already closed";



        public AO_SoftwareFunction()
            : base()
        {
            this.locClosing = false;

            this.locCodeName = "";
            this.locLocalizedDescription = "";
            this.locCategory = "";
            this.locMeasurementUnit = "";
            this.locSupportsCurve = false;

            this.locReverseParam = null;
            this.locDirectScaling1Param = null;
            this.locDirectScaling2Param = null;
        }
        public void close()
        {
            if (this.locClosing)
            {
                Logger.LogError(AO_SoftwareFunction.ERR_OBJECT_CLOSED);
                return;
            }

            this.locClosing = true;

            this.locCodeName = null;
            this.locLocalizedDescription = null;
            this.locCategory = null;
            this.locMeasurementUnit = null;

            this.locReverseParam = null;
            this.locDirectScaling1Param = null;
            this.locDirectScaling2Param = null;
        }



        public string codeName
        {
            get
            {
                if (this.locClosing)
                {
                    Logger.LogError(AO_SoftwareFunction.ERR_OBJECT_CLOSED);
                    return "";
                }
                return this.locCodeName;
            }
        }
        public string localizedDescription
        {
            get
            {
                if (this.locClosing)
                {
                    Logger.LogError(AO_SoftwareFunction.ERR_OBJECT_CLOSED);
                    return "";
                }
                return this.locLocalizedDescription;
            }
        }
        public string category
        {
            get
            {
                if (this.locClosing)
                {
                    Logger.LogError(AO_SoftwareFunction.ERR_OBJECT_CLOSED);
                    return "";
                }
                return this.locCategory;
            }
        }
        public string measurementUnit
        {
            get
            {
                if (this.locClosing)
                {
                    Logger.LogError(AO_SoftwareFunction.ERR_OBJECT_CLOSED);
                    return "";
                }
                return this.locMeasurementUnit;
            }
        }
        public bool supportsCurve
        {
            get
            {
                if (this.locClosing)
                {
                    Logger.LogError(AO_SoftwareFunction.ERR_OBJECT_CLOSED);
                    return false;
                }
                return this.locSupportsCurve;
            }
        }
        public Parameter reverseParam
        {
            get
            {
                if (this.locClosing)
                {
                    Logger.LogError(AO_SoftwareFunction.ERR_OBJECT_CLOSED);
                    return null;
                }
                return this.locReverseParam;
            }
        }
        public Parameter directScaling1Param
        {
            get
            {
                if (this.locClosing)
                {
                    Logger.LogError(AO_SoftwareFunction.ERR_OBJECT_CLOSED);
                    return null;
                }
                return this.locDirectScaling1Param;
            }
        }
        public Parameter directScaling2Param
        {
            get
            {
                if (this.locClosing)
                {
                    Logger.LogError(AO_SoftwareFunction.ERR_OBJECT_CLOSED);
                    return null;
                }
                return this.locDirectScaling2Param;
            }
        }



        /// <summary>
        /// Returns null for a null manager or key, a missing entry, or any field that fails the
        /// checks below. Every failure after the entry is found adds the same prepared message to
        /// errorMessages.
        /// </summary>
        public static AO_SoftwareFunction fromBrdFile(string key, BrdFileManager brdFileManager, Parameters parameters, ErrorUtil errorMessages, Languages languages)
        {
            if (brdFileManager == null)
            {
                Logger.LogError("brdFileManager is null");
                return null;
            }
            if (key == null)
            {
                Logger.LogError("Key is null");
                return null;
            }

            BrdFileEntry entry = brdFileManager.getEntry("AO_SW_FUNCTIONS", key, true, errorMessages, languages);
            if (entry == null)
            {
                return null; // nothing to do
            }
            string value = entry.value;

            // The message is prepared once for all failure paths. If formatting throws, the
            // message stays "".
            string error = "";
            try
            {
                error = brdFileManager.formatError(languages, entry.row, "WrongKeyValue").Replace("%1", entry.key).Replace("%2", "AO_SW_FUNCTIONS").Replace("%3", StringUtil.notNull(value));
            }
            catch (Exception)
            {
            }

            if (value == null)
            {
                if (errorMessages != null)
                    errorMessages.Add(error);
                return null;
            }
            // The value is split on commas only, so "cat,V,1" gives exactly the three required
            // fields: category, unit and curve flag.
            string[] vals = value.Split(new char[] { ',' });
            if (vals.Length < 3)
            {
                if (errorMessages != null)
                    errorMessages.Add(error);
                return null;
            }

            // category, measurementUnit
            AO_SoftwareFunction ret = new AO_SoftwareFunction();
            // The code name must be set before the language call, because the description is
            // looked up by it.
            ret.locCodeName = key.Trim();
            ((Ilocalized)ret).onLanguageChange(brdFileManager, languages, errorMessages);
            ret.locCategory = vals[0].Trim();
            ret.locMeasurementUnit = vals[1].Trim();


            // supportsCurve
            if (!NumberUtil.TryParse(vals[2].Trim(), out ret.locSupportsCurve))
            {
                // If NumberUtil.TryParse cannot convert the third field, the whole entry is
                // rejected and the partly filled object is dropped.
                if (errorMessages != null)
                    errorMessages.Add(error);
                return null;
            }

            // reverse param
            if (vals.Length >= 4)
            {
                // A fourth field, when present, must name an existing parameter. An empty field
                // leaves locReverseParam null and is rejected just like an unknown name.
                string param = vals[3].Trim();
                if (!param.Equals(""))
                {
                    ret.locReverseParam = parameters[param];
                }
                if (ret.locReverseParam == null)
                {
                    if (errorMessages != null)
                        errorMessages.Add(error);
                    return null; // found error!!
                }
            }

            // direct scaling 1 & 2 params
            if (vals.Length >= 6)
            {
                // The scaling pair is read only when at least six fields exist, so a fifth field
                // on its own is not read. Both parameters follow the reverse-parameter rule:
                // "cat,V,1,R,S1," splits into six fields, and the empty sixth one leaves
                // locDirectScaling2Param null, so the entry is rejected.
                string param = vals[4].Trim();
                if (!param.Equals(""))
                {
                    ret.locDirectScaling1Param = parameters[param];
                }
                if (ret.locDirectScaling1Param == null)
                {
                    if (errorMessages != null)
                        errorMessages.Add(error);
                    return null; // found error!!
                }
                param = vals[5].Trim();
                if (!param.Equals(""))
                {
                    ret.locDirectScaling2Param = parameters[param];
                }
                if (ret.locDirectScaling2Param == null)
                {
                    if (errorMessages != null)
                        errorMessages.Add(error);
                    return null; // found error!!
                }
            }

            return ret;
        }
        /// <summary>
        /// Returns the code name, so lists of these show keys rather than descriptions.
        /// </summary>
        public override string ToString()
        {
            if (this.locClosing)
            {
                Logger.LogError(AO_SoftwareFunction.ERR_OBJECT_CLOSED);
                return "";
            }
            return this.locCodeName;
        }



        /// <summary>
        /// Refreshes only the description, using the message keyed by the code name; the category
        /// and unit stay as read from the file.
        /// </summary>
        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages)
        {
            if (this.locClosing)
            {
                Logger.LogError(AO_SoftwareFunction.ERR_OBJECT_CLOSED);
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

            this.locLocalizedDescription = brdFileManager.getMessage(languages, this.locCodeName, true, errorMessages);
        }
    }
}
