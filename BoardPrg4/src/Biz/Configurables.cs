/*
 * Maps a numeric parameter's current value to a unit text chosen from a list read from the board
 * file's UNITS section. fromBrdFile parses one UNITS entry of the form
 * sourceUnit,parameterCode,count,code1,unit1,...; each code/unit pair becomes a SelectableUnit
 * held in a SelectableUnits list. The resulting ConfigurableUnit subscribes to the parameter's
 * onModified event, recomputes destUnit on every change and raises its own onModified only when
 * the unit text actually changes. close unsubscribes from the parameter and closes the contained
 * units; after that the getters log an error and return empty results.
 */
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;
using System;
using System.Collections.Generic;

namespace BoardPrg4.Biz
{
    // *****************************************************************
    // class SelectableUnit
    // *****************************************************************
    public class SelectableUnit
    {
        /// <summary>
        /// Pairs the number a parameter value must equal with the unit text shown for that value.
        /// </summary>
        public SelectableUnit(int numericValue, string unit)
        {
            locClosing = false;
            locNumericValue = numericValue;
            locUnit = unit;
        }

        public void close()
        {
            // After close the unit text is dropped, and both getters log an error and return 0 or
            // an empty string.
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }

            locClosing = true;

            locUnit = null;
        }

        private bool locClosing;
        private int locNumericValue;
        private string locUnit;

        private const string ERR_OBJECT_CLOSED = "'SelectableUnit' object already closed";

        public int numericValue
        {
            get
            {
                if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return 0; }
                return locNumericValue;
            }
        }

        public string unit
        {
            get
            {
                if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; }
                return locUnit;
            }
        }

        public override string ToString()
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ERR_OBJECT_CLOSED; }
            // Example output: 3: 'mm'.
            return numericValue.ToString() + ": '" + locUnit + "'";
        }
    }

    // *****************************************************************
    // class SelectableUnits
    // *****************************************************************
    public class SelectableUnits : List<SelectableUnit>
    {
        public SelectableUnits()
        {
            locClosing = false;
        }

        public void close()
        {
            // Closes every contained unit before emptying the list; a second call only logs.
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }

            locClosing = true;

            foreach (SelectableUnit selectableUnit in this)
            {
                selectableUnit.close();
            }
            this.Clear();
        }

        private bool locClosing;
        private const string ERR_OBJECT_CLOSED = "'SelectableUnits' object already closed";
    }

    // *****************************************************************
    // class ConfigurableUnit
    // *****************************************************************
    public class ConfigurableUnit
    {
        // **************************************************
        // Constructor (private)
        // use fromBrdFile
        // **************************************************
        private ConfigurableUnit()
        {
            // The constructor is private, so instances come only from fromBrdFile, which fills
            // these fields after validating the entry.
            locClosing = false;

            locCodeName = "";
            locSourceUnit = "";
            locRelatedParameter = null;
            locSelectableUnits = new SelectableUnits();
            locDestUnit = "";
        }

        // **************************************************
        // Close
        // **************************************************
        public void close()
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }

            locClosing = true;

            // Removes the handler added in fromBrdFile. A delegate built from the same instance
            // method compares equal to it, so the parameter stops calling into the closed object.
            if (locRelatedParameter != null)
            {
                locRelatedParameter.onModified -= new Parameter.ParameterModifiedEventHandler(NewEditEventHandler);
            }

            locCodeName = null;
            locSourceUnit = null;
            locRelatedParameter = null;
            if (locSelectableUnits != null) locSelectableUnits.close();
            locSelectableUnits = null;
            locDestUnit = null;
        }

        private bool locClosing;
        private string locCodeName;
        private string locSourceUnit;
        /// <summary>
        /// The parameter whose numeric edit value selects the displayed unit.
        /// </summary>
        private Parameter locRelatedParameter;
        private SelectableUnits locSelectableUnits;
        /// <summary>
        /// The unit currently shown. It is sourceUnit when no code matches, otherwise the matching
        /// unit's text, and starts empty.
        /// </summary>
        private string locDestUnit;

        private const string ERR_OBJECT_CLOSED = "'ConfigurableUnit' object already closed";

        // **************************************************
        // modified
        // **************************************************
        public delegate void UnitModifiedEventHandler();

        /// <summary>
        /// Raised by UpdateConvertedUnit only when destUnit changes text, not on every parameter
        /// edit.
        /// </summary>
        public event UnitModifiedEventHandler onModified;

        // **************************************************
        // sourceUnit
        // get source unit
        // **************************************************
        public string sourceUnit
        {
            get
            {
                if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; }
                return locSourceUnit;
            }
        }

        // **************************************************
        // destUnit
        // get destination unit
        // **************************************************
        public string destUnit
        {
            get
            {
                if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; }
                return locDestUnit;
            }
        }

        // **************************************************
        // selectableUnits
        // **************************************************
        public SelectableUnits selectableUnits
        {
            get
            {
                if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return null; }
                return locSelectableUnits;
            }
        }

        // **************************************************
        // fromBrdFile
        // setup configurable unit from board configuration file
        // **************************************************
        public static ConfigurableUnit fromBrdFile(string key,BrdFileManager brdFileManager, Parameters parameters,ErrorUtil errorMessages,Languages languages)
        {
            ConfigurableUnit configurableUnit = new ConfigurableUnit();
            if (brdFileManager == null) { Logger.LogError("brdFileManager is null"); return null; }
            if (parameters == null) { Logger.LogError("parameters is null"); return null; }
            if (key == null) { Logger.LogError("Key is null"); return null; }

            // Get entry: Key = [UNITS].key
            BrdFileEntry entry = brdFileManager.getEntry(BrdFileManager.SECT_UNITS, key,true,errorMessages,languages);
            // The UNITS entry is requested as mandatory, so getEntry already reports a missing
            // key.
            if (entry == null) return null;
            configurableUnit.locCodeName = StringUtil.notNull(key).Trim();

            string value = entry.value;
            string error = "";
            try
            {
                // One WrongKeyValue message is prepared up front and reused for every format
                // problem below. If building it throws, an empty text is added instead.
                error = brdFileManager.formatError(languages,entry.row,"WrongKeyValue").Replace("%1", entry.key).Replace("%2", BrdFileManager.SECT_UNITS).Replace("%3", value);
            }
            catch (Exception) { }
            if (value == null)
            {
                if (errorMessages != null) errorMessages.Add(error);
                return null;
            }
            // Expected layout: source unit, parameter code, pair count N, then N code/unit pairs.
            // Example: 'mm,P010,2,0,mm,1,in' gives source unit mm, parameter P010, and the pairs 0
            // to mm and 1 to in.
            string[] values = value.Split(new char[] { ',' });
            if (values.Length < 3)
            {
                if (errorMessages != null) errorMessages.Add(error);
                return null;
            }

            string relatedParameterCodeName = values[1].Trim();
            // The parameter must already exist in parameters; an unknown code rejects the whole
            // entry.
            Parameter relatedParameter = parameters[relatedParameterCodeName];
            if (relatedParameter == null)
            {
                if (errorMessages != null) errorMessages.Add(error);
                return null;
            }

            int numUnits;
            // A non-numeric count becomes 0 and is rejected in the same way as a zero or negative
            // count.
            if(!NumberUtil.TryParse(values[2],out numUnits)) numUnits = 0;
            if (numUnits <= 0)
            {
                if (errorMessages != null) errorMessages.Add(error);
                return null;
            }
            // Requires 3 + 2N fields, for example 7 when N is 2. Fields after the last pair are
            // ignored.
            if (values.Length < (3 + (2 * numUnits)))
            {
                if (errorMessages != null) errorMessages.Add(error);
                return null;
            }

            // Replaces the trimmed key set earlier with the entry's own key.
            configurableUnit.locCodeName = entry.key;
            configurableUnit.locSourceUnit = values[0].Trim();
            configurableUnit.locRelatedParameter = relatedParameter;

            for (int i = 0; i < numUnits; i++)
            {
                int numericCode;
                // Codes sit at indexes 3, 5, ... and unit texts at 4, 6, .... One unparsable code
                // rejects the whole entry.
                if (!NumberUtil.TryParse(values[3 + i * 2],out numericCode))
                {
                    if (errorMessages != null) errorMessages.Add(error);
                    return null;
                }
                SelectableUnit selectableUnit = new SelectableUnit(numericCode, values[4 + i * 2].Trim());
                configurableUnit.locSelectableUnits.Add(selectableUnit);
            }

            // The initial unit is computed before subscribing. No handler can be attached to this
            // new instance yet, so the call only sets destUnit.
            configurableUnit.UpdateConvertedUnit();
            configurableUnit.locRelatedParameter.onModified += new Parameter.ParameterModifiedEventHandler(configurableUnit.NewEditEventHandler);
            return configurableUnit;
        }

        // **************************************************
        // UpdateConvertedUnit
        // **************************************************
        private void UpdateConvertedUnit()
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; }

            string newUnit = locSourceUnit;
            if (locRelatedParameter != null)
            {
                double enumeratedValue = 0.0;
                // An empty edit value, one that does not parse, or one that matches no code leaves
                // the source unit in place.
                if (!locRelatedParameter.editValue.Equals(""))
                {
                    // The related parameter must be a GenericNumericParameter, otherwise this cast
                    // throws InvalidCastException. The match is an exact numeric comparison: 1.0
                    // selects code 1, while 1.5 selects nothing.
                    if (((GenericNumericParameter)(object)locRelatedParameter).parseNumeric(locRelatedParameter.editValue, out enumeratedValue))
                    {
                        foreach (SelectableUnit selectableUnit in locSelectableUnits)
                        {
                            if (selectableUnit.numericValue == enumeratedValue)
                            {
                                newUnit = selectableUnit.unit;
                                break;
                            }
                        }
                    }
                }
            }
            // The difference is computed before storing, so handlers of onModified already see the
            // new destUnit.
            int diff = string.Compare(newUnit, locDestUnit);
            locDestUnit = newUnit;
            if (diff != 0)
            {
                onModified?.Invoke();
            }
        }

        // **************************************************
        // NewEditEventHandler
        // **************************************************
        private void NewEditEventHandler(object sender, ParameterModifiedEventArgs e)
        {
            // Every parameter modification recomputes the unit; onModified fires only if the
            // resulting text differs.
            UpdateConvertedUnit();
        }

        // **************************************************
        // ToString
        // **************************************************
        public override string ToString()
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ERR_OBJECT_CLOSED; }
            // Example output: LEN: 'mm' --> 'in'.
            return locCodeName + ": '" + locSourceUnit + "' --> '" + locDestUnit + "'";
        }
    }
}
