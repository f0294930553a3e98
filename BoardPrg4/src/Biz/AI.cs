/*
 * Models one analog input resource of a board configuration. fromBrdFile turns a comma-separated
 * entry into an index, hardware, function, message and threshold parameters taken from a shared
 * Parameters set, then hooks change handlers and creates the two menus. When the hardware or
 * function parameter changes, the handlers match its edit and device values against the hardware
 * and software function lists, keep the edit-side matches as current, and push their measurement
 * units into the device, edit and saved curves. The default, minimum, maximum, random, copy and
 * compare operations go to every non-null owned parameter, to the scaling parameters of the
 * current software function and, when both the input and that function support curves, to the
 * curves. close releases the owned menus, thresholds and curves once; after it, most members log
 * an error and return a neutral value.
 */
using System;
using System.Collections.Generic;
using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Utility;

namespace BoardPrg4.Biz
{
    /// <summary>
    /// Usable instances come from fromBrdFile, which sets the function parameter and both menus.
    /// close, updateMenu and the IValue and IEditableItem members rely on these being set.
    /// </summary>
    public class AI : Ilocalized, IValue, IEditableItem, IIOItem, IIOAlarm, IResource
    {
        /// <summary>
        /// Set once by close. Nearly every member tests it first; when it is set, the member logs
        /// ERR_OBJECT_CLOSED and returns an empty, zero, false or null result instead of touching
        /// released fields.
        /// </summary>
        private bool locClosing;
        private string locCodeName;
        private string locAlias;
        private string locLocalizedDescription;
        private string locResourceDescription;
        private string locResourceShortDescription;
        /// <summary>
        /// First comma field of the entry, parsed as an integer.
        /// </summary>
        private int locInternalIndex;
        private bool locIsVirtual;
        /// <summary>
        /// Third underscore-separated part of an AI_DITEMP_ key, e.g. AI_DITEMP_3_X gives 3. It
        /// stays 0 for every other key kind.
        /// </summary>
        private int locDitempIndex;
        /// <summary>
        /// Same rule as locDitempIndex, but for keys starting with AI_DIVIT_.
        /// </summary>
        private int locDivitIndex;
        /// <summary>
        /// Third comma field, trimmed. It becomes the curves' original unit whenever the hardware
        /// parameter's value matches no hardware function, or there is no hardware parameter.
        /// </summary>
        private string locDefaultHwMeasurementUnit;
        /// <summary>
        /// Fourth comma field. Curves are shown, reset, copied and compared only when this flag and
        /// the current software function's supportsCurve are both true.
        /// </summary>
        private bool locSupportsCurve;
        /// <summary>
        /// Optional: null when the second comma field is blank, so every use checks it first.
        /// </summary>
        private GenericNumericParameter locHardwareParam;
        /// <summary>
        /// Required: fromBrdFile rejects an entry without it, which is why most members use it
        /// without a null check.
        /// </summary>
        private GenericNumericParameter locFunctionParam;
        /// <summary>
        /// Optional sixth field; handed to alarm code through IIOAlarm.getMessageParameter and may
        /// be null.
        /// </summary>
        private Parameter locMessageParam;
        /// <summary>
        /// One entry per threshold triple, in file order. isAlarmEnabled reaches the first two
        /// entries by position.
        /// </summary>
        private List<AI_Threshold> locThreshods;
        private Curves locCurves;
        /// <summary>
        /// Shared lists supplied by the caller. They are searched for the entry whose
        /// localizedDescription equals a parameter value, and close only drops the references to
        /// them.
        /// </summary>
        private AI_HardwareFunctions locHardwareFunctions;
        private AI_SoftwareFunctions locSoftwareFunctions;
        /// <summary>
        /// Result of the last edit-value match made by hwParameterModified; null when nothing
        /// matched.
        /// </summary>
        private AI_HardwareFunction locCurHardwareFunction;
        /// <summary>
        /// Result of the last edit-value match made by funParameterModified. It decides which
        /// scaling parameters, thresholds and curves take part in menus, resets and comparisons;
        /// null disables all of them.
        /// </summary>
        private AI_SoftwareFunction locCurSoftwareFunction;
        /// <summary>
        /// Both menus are created by fromBrdFile, refilled by updateMenu and updateResourceMenu,
        /// and closed by close.
        /// </summary>
        private Res_Menu locResourceMenu;
        private IO_Menu locMenu; 
        /// <summary>
        /// Starts true. setEnabled changes it; isVisible, isAlarmEnabled and both isEnabled members
        /// read it.
        /// </summary>
        private bool locEnabled;

        private const string ERR_OBJECT_CLOSED = "'AI' object already closed"; 

        /// <summary>
        /// Gives empty strings, zero indexes and an empty threshold list so the getters work before
        /// parsing. Curves are created here with the AI resource type, so close always has curves
        /// to close.
        /// </summary>
        public AI()
        {
            locClosing = false;
            locCodeName = "";
            locAlias = "";
            locLocalizedDescription = "";
            locResourceDescription = "";
            locResourceShortDescription = "";
            locInternalIndex = 0;
            locIsVirtual = false;
            locDitempIndex = 0;
            locDivitIndex = 0;
            locDefaultHwMeasurementUnit = "";
            locSupportsCurve = false;
            locHardwareParam = null;
            locFunctionParam = null;
            locMessageParam = null;
            locThreshods = new List<AI_Threshold>();
            locCurves = new Curves(CurveResourceType.AI);
            locHardwareFunctions = null;
            locSoftwareFunctions = null;
            locCurHardwareFunction = null;
            locCurSoftwareFunction = null;
            locResourceMenu = null;
            locMenu = null;
            locEnabled = true;
        }

        /// <summary>
        /// A second call only logs and returns. locClosing is set before any field is cleared, so
        /// handlers or getters reached during teardown take their early-return path.
        /// </summary>
        public void close() // do not create a destructor
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            locClosing = true;

            locCodeName = null;
            locAlias = null;
            locLocalizedDescription = null;
            locResourceDescription = null;
            locResourceShortDescription = null;
            locDefaultHwMeasurementUnit = null;

            // The menus, thresholds and curves are closed because this object created them. The
            // function lists are shared and are only dereferenced.
            locResourceMenu.close();
            locResourceMenu = null;
            locMenu.close();
            locMenu = null;

            // Handlers are detached before the references are dropped, so later changes to the
            // shared parameters no longer call back into this object.
            if (locHardwareParam != null) locHardwareParam.onModified -= hwParameterModified; 
            locHardwareParam = null;
            locFunctionParam.onModified -= funParameterModified;
            locFunctionParam = null;
            locMessageParam = null;
            // Each threshold is closed before the list is emptied and released.
            foreach (AI_Threshold th in locThreshods) { th.close(); }
            locThreshods.Clear();
            locThreshods = null;
            locCurves.close();
            locCurves = null;
            locHardwareFunctions = null;
            locSoftwareFunctions = null;
            locCurHardwareFunction = null;
            locCurSoftwareFunction = null;
        }

        /// <summary>
        /// Every getter below follows one pattern: when closed it logs and returns "", 0, false or
        /// null according to its type; otherwise it returns the field.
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

        public string alias
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locAlias;
            }
        }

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

        public bool isVirtual
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return false;
                }
                return locIsVirtual;
            }
        }

        public int ditempIndex
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locDitempIndex;
            }
        }

        public int divitIndex
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return locDivitIndex;
            }
        }

        public string defaultHwMeasurementUnit
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return "";
                }
                return locDefaultHwMeasurementUnit;
            }
        }

        public bool supportsCurve
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return false;
                }
                return locSupportsCurve;
            }
        }

        public GenericNumericParameter hardwareParam
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locHardwareParam;
            }
        }

        public GenericNumericParameter functionParam
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locFunctionParam;
            }
        }

        public Parameter messageParam
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locMessageParam;
            }
        }

        /// <summary>
        /// Returns the list itself, not a copy, so changes a caller makes through it affect this
        /// object's thresholds.
        /// </summary>
        public List<AI_Threshold> threshods
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locThreshods;
            }
        }

        public Curves curves
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locCurves;
            }
        }

        /// <summary>
        /// Tracks the edit value of the function parameter through funParameterModified; reading
        /// the device value never changes it.
        /// </summary>
        public AI_SoftwareFunction curSoftwareFunction
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locCurSoftwareFunction;
            }
        }

        /// <summary>
        /// Builds an AI from the "AI" entry named key, or returns null. A null manager, parameters
        /// or key is only logged. A malformed entry adds one prepared message to errorMessages when
        /// that list is not null. Field layout: index, hardware parameter, default unit,
        /// supportsCurve, function parameter, message parameter, threshold count, then three names
        /// per threshold, and optionally an alias further on.
        /// </summary>
        public static AI fromBrdFile(string key, BrdFileManager brdFileManager, 
                                     AI_HardwareFunctions hardwareFunctions, 
                                     AI_SoftwareFunctions softwareFunctions,  
                                     Parameters parameters, 
                                     ErrorUtil errorMessages, Languages languages)
        {
            if (brdFileManager == null)
            {
                Logger.LogError("brdFileManager is null");
                return null;
            }
            if (parameters == null)
            {
                Logger.LogError("parameters is null");
                return null;
            }
            if (key == null)
            {
                Logger.LogError("Key is null");
                return null;
            }

            // When getEntry returns null, nothing is added here; getEntry receives errorMessages
            // itself.
            BrdFileEntry rt = brdFileManager.getEntry("AI", key, true, errorMessages, languages);
            if (rt == null) return null;
            string srt = rt.value;

            // The message is built up front, filling %1 with the key, %2 with the section and %3
            // with the raw value, so every later rejection adds the same text. If formatting
            // throws, err stays empty and the empty string is added.
            string err = "";
            try 
            {
                err = brdFileManager.formatError(languages, rt.row, "WrongKeyValue").Replace("%1", rt.key).Replace("%2", "AI").Replace("%3", StringUtil.notNull(srt));
            }
            catch (Exception) {}
            if (srt == null) {
                if (errorMessages != null) errorMessages.Add(err);
                return null;
            }
            // Seven fields are the minimum: indices 0 to 6 hold the fixed fields up to the
            // threshold count.
            string[] ss = srt.Split(',');
            if (ss.Length < 7)
            {
                if (errorMessages != null) errorMessages.Add(err);
                return null;
            }

            AI res = new AI();
            res.locCodeName = key;

            res.locHardwareFunctions = hardwareFunctions;
            res.locSoftwareFunctions = softwareFunctions;

            // The key prefix decides the kind. AI_VIRTUAL_ only sets isVirtual; AI_DITEMP_ and
            // AI_DIVIT_ also need an index; AI_CONTROLLER_ is accepted with nothing extra; any
            // other prefix rejects the entry.
            if (key.StartsWith("AI_VIRTUAL_")) res.locIsVirtual = true;
            else if (key.StartsWith("AI_DITEMP_"))
            {
                // The key must split into exactly four parts. For example, AI_DIVIT_12_A gives AI,
                // DIVIT, 12, A, and part 2 must parse as an integer.
                string[] ss2 = key.Split('_');
                if (ss2.Length != 4)
                {
                    if (errorMessages != null) errorMessages.Add(err);
                    return null;
                }
                int tmpInt;
                if (!NumberUtil.TryParse(ss2[2], out tmpInt))
                {
                    if (errorMessages != null) errorMessages.Add(err);
                    return null;
                }
                res.locDitempIndex = tmpInt;
            }
            else if (key.StartsWith("AI_DIVIT_"))
            {
                string[] ss2 = key.Split('_');
                if (ss2.Length != 4)
                {
                    if (errorMessages != null) errorMessages.Add(err);
                    return null;
                }
                int tmpInt;
                if (!NumberUtil.TryParse(ss2[2], out tmpInt))
                {
                    if (errorMessages != null) errorMessages.Add(err);
                    return null;
                }
                res.locDivitIndex = tmpInt;
            }
            else if (key.StartsWith("AI_CONTROLLER_")) { }
            else
            {
                if (errorMessages != null) errorMessages.Add(err);
                return null;
            }

            // i walks the fixed fields in order. Each read consumes exactly one field, so
            // inserting a read shifts every later field.
            int i = 0;
            if (!NumberUtil.TryParse(ss[i++], out res.locInternalIndex))
            {
                if (errorMessages != null) errorMessages.Add(err);
                return null;
            }
            // A blank hardware name is allowed and leaves locHardwareParam null. A name that gives
            // a null lookup rejects the entry.
            string aux = ss[i++].Trim();
            if (!aux.Equals(""))
            {
                // The lookup result is cast directly, so the named parameter must really be a
                // GenericNumericParameter.
                res.locHardwareParam = (GenericNumericParameter)parameters[aux];
                if (res.locHardwareParam == null) { if (errorMessages != null) errorMessages.Add(err); return null; }
            }
            res.locDefaultHwMeasurementUnit = ss[i++].Trim();
            if (!NumberUtil.TryParse(ss[i++], out res.locSupportsCurve))
            {
                if (errorMessages != null) errorMessages.Add(err);
                return null;
            }
            // Unlike the hardware and message parameters, the function parameter is mandatory. A
            // blank name leaves it null and falls into the rejection below.
            aux = ss[i++].Trim();
            if (!aux.Equals("")) res.locFunctionParam = (GenericNumericParameter)parameters[aux];
            if (res.locFunctionParam == null)
            {
                if (errorMessages != null) errorMessages.Add(err);
                return null;
            }
            aux = ss[i++].Trim();
            if (!aux.Equals(""))
            {
                res.locMessageParam = (Parameter)parameters[aux];
                if (res.locMessageParam == null) { if (errorMessages != null) errorMessages.Add(err); return null; }
            }

            int numThr;
            if (!NumberUtil.TryParse(ss[i++], out numThr))
            {
                if (errorMessages != null) errorMessages.Add(err);
                return null;
            }
            // This only checks that every threshold triple is present. For example, numThr = 2
            // needs at least 13 fields, indices 0 to 12.
            if (ss.Length < 7 + numThr * 3)
            {
                if (errorMessages != null) errorMessages.Add(err);
                return null;
            }
            for (int j = 0; j < numThr; j++)
            {
                // Each part of a triple may be blank, which passes null into AI_Threshold. The
                // members of this class check each part before using it.
                GenericNumericParameter thrParam = null;
                aux = ss[i++].Trim();
                if (!aux.Equals(""))
                {
                    thrParam = (GenericNumericParameter)parameters[aux];
                    if (thrParam == null) { if (errorMessages != null) errorMessages.Add(err); return null; }
                }
                GenericNumericParameter delParam = null;
                aux = ss[i++].Trim();
                if (!aux.Equals(""))
                {
                    delParam = (GenericNumericParameter)parameters[aux];
                    if (delParam == null) { if (errorMessages != null) errorMessages.Add(err); return null; }
                }
                BitsParameter optParam = null;
                aux = ss[i++].Trim();
                if (!aux.Equals(""))
                {
                    optParam = (BitsParameter)parameters[aux];
                    if (optParam == null) { if (errorMessages != null) errorMessages.Add(err); return null; }
                }
                AI_Threshold threshold = new AI_Threshold(thrParam, delParam, optParam);
                res.locThreshods.Add(threshold);
            }

            // The alias index skips three fields after the triples. For example, numThr = 2 puts
            // the triples at 7 to 12, leaves 13 to 15 unread and takes the alias from 16 when it
            // exists; otherwise the alias stays "".
            i = 7 + numThr * 3 + 3;
            if (ss.Length > i) res.locAlias = ss[i++].Trim();
            
            // Handlers are attached first so that later value changes keep the curve units and
            // current functions in step.
            if (res.locHardwareParam != null) res.locHardwareParam.onModified += res.hwParameterModified;
            res.locFunctionParam.onModified += res.funParameterModified;
            ((Ilocalized)res).onLanguageChange(brdFileManager, languages, errorMessages);
            // The menus are keyed by codeName. They are created after onLanguageChange has filled
            // the localized and resource descriptions.
            res.locMenu = new IO_Menu(res.codeName, brdFileManager, errorMessages, languages);
            res.locResourceMenu = new Res_Menu(res.codeName, brdFileManager, errorMessages, languages);
            // These direct calls with null arguments set the initial curve units and current
            // functions from the parameters' present values. With no hardware parameter,
            // updateCurveOriginalUnit falls back to the default unit.
            res.hwParameterModified(res.locHardwareParam, null);
            res.funParameterModified(res.locFunctionParam, null);

            return res;
        }

        /// <summary>
        /// Fills the reused IO menu with the visible parameters in this order: function, hardware,
        /// message, scaling parameters of the current software function, then threshold triples.
        /// Curves are added last when allowed, and the description is refreshed. It needs locMenu
        /// from fromBrdFile.
        /// </summary>
        public IO_Menu updateMenu(CustomCharSets charSets, bool connected)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }

            locMenu.reinit();
            locMenu.underlyingItem = this;

            // Each parameter is added only if its own isVisible(connected) says so, and nullable
            // ones are checked first.
            if (((IEditableItem)locFunctionParam).isVisible(connected)) locMenu.parameters.Add(locFunctionParam);
            if (locHardwareParam != null && ((IEditableItem)locHardwareParam).isVisible(connected)) locMenu.parameters.Add(locHardwareParam);
            if (locMessageParam != null && ((IEditableItem)locMessageParam).isVisible(connected)) locMenu.parameters.Add(locMessageParam);

            // Scaling parameters and thresholds are reached only through the current software
            // function. With no match, the menu holds just the base parameters.
            if (locCurSoftwareFunction != null)
            {
                if (locCurSoftwareFunction.directScaling1Param != null && ((IEditableItem)locCurSoftwareFunction.directScaling1Param).isVisible(connected)) locMenu.parameters.Add(locCurSoftwareFunction.directScaling1Param);
                if (locCurSoftwareFunction.directScaling2Param != null && ((IEditableItem)locCurSoftwareFunction.directScaling2Param).isVisible(connected)) locMenu.parameters.Add(locCurSoftwareFunction.directScaling2Param);

                // Thresholds appear only when the selected function declares supportsThresholds,
                // even though they were parsed for every function.
                if (locCurSoftwareFunction.supportsThresholds)
                {
                    foreach (AI_Threshold thr in threshods)
                    {
                        if (thr.thresholdParam != null && ((IEditableItem)thr.thresholdParam).isVisible(connected)) locMenu.parameters.Add(thr.thresholdParam);
                        if (thr.delayParam != null && ((IEditableItem)thr.delayParam).isVisible(connected)) locMenu.parameters.Add(thr.delayParam);
                        if (thr.optionsParam != null && ((IEditableItem)thr.optionsParam).isVisible(connected)) locMenu.parameters.Add(thr.optionsParam);
                    }
                }
            }

            // Curves need four things: the input supports them, a function is selected, that
            // function supports them, and the curves report themselves visible.
            if (locSupportsCurve && locCurSoftwareFunction != null && locCurSoftwareFunction.supportsCurve && ((IEditableItem)locCurves).isVisible(connected)) locMenu.curves = locCurves;

            // The function's edit value may have changed since the last rebuild, so the resource
            // description is recomputed before it is copied into the menu.
            createResourceDescription();
            locMenu.localizedDescription = ((IResource)this).description();

            return locMenu;
        }

        /// <summary>
        /// Copies the resource description last built by createResourceDescription; it does not
        /// rebuild it, so it can lag behind until updateMenu or onLanguageChange runs.
        /// </summary>
        public Res_Menu updateResourceMenu()
        {
            locResourceMenu.underlyingItem = this;
            locResourceMenu.localizedDescription = ((IResource)this).description();
            return locResourceMenu;
        }
        
        /// <summary>
        /// The device-side call refreshes only the device curve, and its match is discarded. The
        /// edit-side call refreshes the edit and saved curves and sets the current hardware
        /// function.
        /// </summary>
        private void hwParameterModified(object sender, ParameterModifiedEventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            updateCurveOriginalUnit(true);
            locCurHardwareFunction = updateCurveOriginalUnit(false);
        }

        /// <summary>
        /// Picks the hardware function whose localizedDescription equals the hardware parameter's
        /// edit value, or its device value when onDevice is true. It then writes that function's
        /// trimmed unit, or the default unit when there is no match, into the corresponding curves.
        /// Returns the match or null.
        /// </summary>
        public AI_HardwareFunction updateCurveOriginalUnit(bool onDevice)
        {
            AI_HardwareFunction resFun = null;
            if (locHardwareParam != null)
            {
                string hwdesc = locHardwareParam.editValue;
                if (onDevice) hwdesc = locHardwareParam.deviceValue;
                // A null or empty value, or a null list, skips the search. String.Compare returns
                // 0 only for equal strings under the current culture's case-sensitive rules, and
                // the first match wins.
                if (hwdesc != null && !hwdesc.Equals("") && locHardwareFunctions != null)
                {
                    foreach (AI_HardwareFunction fun in locHardwareFunctions)
                    {
                        if (String.Compare(fun.localizedDescription, hwdesc) == 0)
                        {
                            resFun = fun;
                            break;
                        }
                    }
                }
            }
            // Without a match the default unit is used. A matched function with a null unit gives
            // "" through StringUtil.notNull.
            string unit = locDefaultHwMeasurementUnit;
            if (resFun != null)
            {
                unit = StringUtil.notNull(resFun.measurementUnit).Trim();
            }

            // Device values feed only the device curve; edit values feed both the edit and saved
            // curves.
            if (onDevice)
            {
                setOriginalUnit(curves.onDevice, unit);
            }
            else
            {
                setOriginalUnit(curves.onEdit, unit);
                setOriginalUnit(curves.saved, unit);
            }

            return resFun;
        }

        /// <summary>
        /// A null curve is logged and skipped. A null unit is logged and replaced by "".
        /// originalDecimals is set to 3 on every call, whatever the unit.
        /// </summary>
        private void setOriginalUnit(Curve curve, string unit)
        {
            if (curve == null)
            {
                Logger.LogError("curve is null");
                return;
            }
            if (unit == null)
            {
                Logger.LogError("unit is null");
                unit = "";
            }

            curve.baseOriginalUnit = unit;
            curve.originalDecimals = 3;
        }

        /// <summary>
        /// Mirrors hwParameterModified for the function parameter. Only the edit-side match becomes
        /// locCurSoftwareFunction.
        /// </summary>
        private void funParameterModified(object sender, ParameterModifiedEventArgs e)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            updateCurveConvertedUnit(true);
            locCurSoftwareFunction = updateCurveConvertedUnit(false);            
        }

        /// <summary>
        /// Same matching as updateCurveOriginalUnit, but against the software functions and the
        /// function parameter. It writes the converted unit, and there is no default: no match
        /// leaves the converted unit "".
        /// </summary>
        public AI_SoftwareFunction updateCurveConvertedUnit(bool onDevice)
        {
            AI_SoftwareFunction resFun = null;
            string swdesc = locFunctionParam.editValue;
            if (onDevice) swdesc = locFunctionParam.deviceValue;
            if (swdesc != null && !swdesc.Equals("") && locSoftwareFunctions != null)
            {
                foreach (AI_SoftwareFunction fun in locSoftwareFunctions)
                {
                    if (String.Compare(fun.localizedDescription, swdesc) == 0)
                    {
                        resFun = fun;
                        break;
                    }
                }
            }
            string unit = "";
            if (resFun != null)
            {
                unit = StringUtil.notNull(resFun.measurementUnit).Trim();
            }

            if (onDevice)
            {
                locCurves.onDevice.baseConvertedUnit = unit;
            }
            else
            {
                locCurves.onEdit.baseConvertedUnit = unit;
                locCurves.saved.baseConvertedUnit = unit;
            }
            
            return resFun;
        }

        /// <summary>
        /// Returns the code name, so lists and logs show the key from the file.
        /// </summary>
        public override string ToString()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            return locCodeName;
        }

        /// <summary>
        /// Reloads the localized description, keyed by the code name, from the current language. It
        /// then rebuilds the resource descriptions and parameter extensions that depend on it. A
        /// null manager or language list only logs and leaves the old text.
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
            locLocalizedDescription = brdFileManager.getMessage(languages, locCodeName, false, errorMessages);

            createResourceDescription();
        }

        /// <summary>
        /// Resets hardware, message and threshold parameters, then the function parameter. The
        /// scaling parameters and curves are handled afterwards, using whatever
        /// locCurSoftwareFunction is after that reset.
        /// </summary>
        void IValue.setToDefaultValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (locHardwareParam != null) ((IValue)locHardwareParam).setToDefaultValue(devConf);
            if (locMessageParam != null) ((IValue)locMessageParam).setToDefaultValue(devConf);
            foreach (AI_Threshold thr in locThreshods) 
            {
                if (thr.thresholdParam != null) ((IValue)thr.thresholdParam).setToDefaultValue(devConf); 
                if (thr.delayParam != null) ((IValue)thr.delayParam).setToDefaultValue(devConf); 
                if (thr.optionsParam != null) ((IValue)thr.optionsParam).setToDefaultValue(devConf); 
            }
            ((IValue)locFunctionParam).setToDefaultValue(devConf);
            if (locCurSoftwareFunction != null)
            {
                if (locCurSoftwareFunction.directScaling1Param != null) ((IValue)locCurSoftwareFunction.directScaling1Param).setToDefaultValue(devConf);
                if (locCurSoftwareFunction.directScaling2Param != null) ((IValue)locCurSoftwareFunction.directScaling2Param).setToDefaultValue(devConf);
            }
            // Curves are reset only under the same double supportsCurve condition used for the
            // menu.
            if (locSupportsCurve && locCurSoftwareFunction != null && locCurSoftwareFunction.supportsCurve) ((IValue)locCurves).setToDefaultValue(devConf);
        }

        /// <summary>
        /// Same traversal and order as setToDefaultValue, applying minimum values instead.
        /// </summary>
        void IValue.setToMinimunValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (locHardwareParam != null) ((IValue)locHardwareParam).setToMinimunValue(devConf);
            if (locMessageParam != null) ((IValue)locMessageParam).setToMinimunValue(devConf);
            foreach (AI_Threshold thr in locThreshods) 
            {
                if (thr.thresholdParam != null) ((IValue)thr.thresholdParam).setToMinimunValue(devConf); 
                if (thr.delayParam != null) ((IValue)thr.delayParam).setToMinimunValue(devConf); 
                if (thr.optionsParam != null) ((IValue)thr.optionsParam).setToMinimunValue(devConf); 
            }
            ((IValue)locFunctionParam).setToMinimunValue(devConf);
            if (locCurSoftwareFunction != null)
            {
                if (locCurSoftwareFunction.directScaling1Param != null) ((IValue)locCurSoftwareFunction.directScaling1Param).setToMinimunValue(devConf);
                if (locCurSoftwareFunction.directScaling2Param != null) ((IValue)locCurSoftwareFunction.directScaling2Param).setToMinimunValue(devConf);
            }
            if (locSupportsCurve && locCurSoftwareFunction != null && locCurSoftwareFunction.supportsCurve) ((IValue)locCurves).setToMinimunValue(devConf);
        }

        /// <summary>
        /// Same traversal and order as setToDefaultValue, applying maximum values instead.
        /// </summary>
        void IValue.setToMaximumValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (locHardwareParam != null) ((IValue)locHardwareParam).setToMaximumValue(devConf);
            if (locMessageParam != null) ((IValue)locMessageParam).setToMaximumValue(devConf);
            foreach (AI_Threshold thr in locThreshods) 
            {
                if (thr.thresholdParam != null) ((IValue)thr.thresholdParam).setToMaximumValue(devConf); 
                if (thr.delayParam != null) ((IValue)thr.delayParam).setToMaximumValue(devConf); 
                if (thr.optionsParam != null) ((IValue)thr.optionsParam).setToMaximumValue(devConf); 
            }
            ((IValue)locFunctionParam).setToMaximumValue(devConf);
            if (locCurSoftwareFunction != null)
            {
                if (locCurSoftwareFunction.directScaling1Param != null) ((IValue)locCurSoftwareFunction.directScaling1Param).setToMaximumValue(devConf);
                if (locCurSoftwareFunction.directScaling2Param != null) ((IValue)locCurSoftwareFunction.directScaling2Param).setToMaximumValue(devConf);
            }
            if (locSupportsCurve && locCurSoftwareFunction != null && locCurSoftwareFunction.supportsCurve) ((IValue)locCurves).setToMaximumValue(devConf);
        }

        /// <summary>
        /// Same traversal and order as setToDefaultValue, applying random values instead.
        /// </summary>
        void IValue.setToRandomValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (locHardwareParam != null) ((IValue)locHardwareParam).setToRandomValue(devConf);
            if (locMessageParam != null) ((IValue)locMessageParam).setToRandomValue(devConf);
            foreach (AI_Threshold thr in locThreshods) 
            {
                if (thr.thresholdParam != null) ((IValue)thr.thresholdParam).setToRandomValue(devConf); 
                if (thr.delayParam != null) ((IValue)thr.delayParam).setToRandomValue(devConf); 
                if (thr.optionsParam != null) ((IValue)thr.optionsParam).setToRandomValue(devConf); 
            }
            ((IValue)locFunctionParam).setToRandomValue(devConf);
            if (locCurSoftwareFunction != null)
            {
                if (locCurSoftwareFunction.directScaling1Param != null) ((IValue)locCurSoftwareFunction.directScaling1Param).setToRandomValue(devConf);
                if (locCurSoftwareFunction.directScaling2Param != null) ((IValue)locCurSoftwareFunction.directScaling2Param).setToRandomValue(devConf);
            }
            if (locSupportsCurve && locCurSoftwareFunction != null && locCurSoftwareFunction.supportsCurve) ((IValue)locCurves).setToRandomValue(devConf);
        }

        /// <summary>
        /// True only when every checked part is at its default. It stops at the first part that is
        /// not, and an empty threshold list adds no condition.
        /// </summary>
        bool IValue.isDefault(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            if (locHardwareParam != null && !((IValue)locHardwareParam).isDefault(devConf)) return false;
            if (locFunctionParam != null && !((IValue)locFunctionParam).isDefault(devConf)) return false;
            if (locMessageParam != null && !((IValue)locMessageParam).isDefault(devConf)) return false;
            foreach (AI_Threshold thr in locThreshods)
            {
                if (thr.thresholdParam != null && !((IValue)thr.thresholdParam).isDefault(devConf)) return false;
                if (thr.delayParam != null && !((IValue)thr.delayParam).isDefault(devConf)) return false;
                if (thr.optionsParam != null && !((IValue)thr.optionsParam).isDefault(devConf)) return false;
            }
            if (locCurSoftwareFunction != null)
            {
                if (locCurSoftwareFunction.directScaling1Param != null && !((IValue)locCurSoftwareFunction.directScaling1Param).isDefault(devConf)) return false;
                if (locCurSoftwareFunction.directScaling2Param != null && !((IValue)locCurSoftwareFunction.directScaling2Param).isDefault(devConf)) return false;
            }
            if (locSupportsCurve && locCurSoftwareFunction != null && locCurSoftwareFunction.supportsCurve && !((IValue)locCurves).isDefault(devConf)) return false;

            return true;
        }

        /// <summary>
        /// True when the current software function is the first entry of the list, compared by
        /// reference. setEnabled(false) sets the function parameter to that entry's description.
        /// </summary>
        bool IIOItem.isFunAtDisabledValue()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            return ((locCurSoftwareFunction != null) &&
                    (locSoftwareFunctions != null) &&
                    (locSoftwareFunctions.Count > 0) &&
                    (locCurSoftwareFunction == locSoftwareFunctions[0]));
        }

        /// <summary>
        /// Delegates to the explicit IEditableItem.isDifferent below, so both interfaces give the
        /// same answer.
        /// </summary>
        bool IIOItem.isDifferent()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return ((IEditableItem)this).isDifferent();
        }

        /// <summary>
        /// The protection level comes from the function parameter alone, not from the other
        /// parameters.
        /// </summary>
        ProtectionLevel IIOItem.getProtectionLevel()
        {
            return locFunctionParam.protectionLevel;
        }

        /// <summary>
        /// Delegates to the IValue implementation, which handles the whole set of parameters and
        /// curves.
        /// </summary>
        void IIOItem.setToDefaultValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IValue)this).setToDefaultValue(devConf);
        }

        /// <summary>
        /// Delegates to IEditableItem.copyDeviceToEdit, so both interfaces copy the same set.
        /// </summary>
        void IIOItem.copyDeviceToEdit(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IEditableItem)this).copyDeviceToEdit(devConf);
        }

        /// <summary>
        /// Copies the edit value to saved for the same set and order as setToDefaultValue. The
        /// function parameter comes before the scaling parameters of the current function.
        /// </summary>
        void IEditableItem.copyEditToSaved(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (locHardwareParam != null) ((IEditableItem)locHardwareParam).copyEditToSaved(devConf);
            if (locMessageParam != null) ((IEditableItem)locMessageParam).copyEditToSaved(devConf);
            foreach (AI_Threshold thr in locThreshods) 
            {
                if (thr.thresholdParam != null) ((IEditableItem)thr.thresholdParam).copyEditToSaved(devConf);
                if (thr.delayParam != null) ((IEditableItem)thr.delayParam).copyEditToSaved(devConf); 
                if (thr.optionsParam != null) ((IEditableItem)thr.optionsParam).copyEditToSaved(devConf); 
            }
            ((IEditableItem)locFunctionParam).copyEditToSaved(devConf);
            if (locCurSoftwareFunction != null)
            {
                if (locCurSoftwareFunction.directScaling1Param != null) ((IEditableItem)locCurSoftwareFunction.directScaling1Param).copyEditToSaved(devConf);
                if (locCurSoftwareFunction.directScaling2Param != null) ((IEditableItem)locCurSoftwareFunction.directScaling2Param).copyEditToSaved(devConf);
            }
            if (locSupportsCurve && locCurSoftwareFunction != null && locCurSoftwareFunction.supportsCurve) ((IEditableItem)locCurves).copyEditToSaved(devConf);
        }

        /// <summary>
        /// Copies device values into edit values in the same order. After the function parameter is
        /// copied, the scaling parameters and curves used are those of locCurSoftwareFunction at
        /// that point.
        /// </summary>
        void IEditableItem.copyDeviceToEdit(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            if (locHardwareParam != null) ((IEditableItem)locHardwareParam).copyDeviceToEdit(devConf);
            if (locMessageParam != null) ((IEditableItem)locMessageParam).copyDeviceToEdit(devConf);
            foreach (AI_Threshold thr in locThreshods) 
            {
                if (thr.thresholdParam != null) ((IEditableItem)thr.thresholdParam).copyDeviceToEdit(devConf);
                if (thr.delayParam != null) ((IEditableItem)thr.delayParam).copyDeviceToEdit(devConf); 
                if (thr.optionsParam != null) ((IEditableItem)thr.optionsParam).copyDeviceToEdit(devConf); 
            }
            ((IEditableItem)locFunctionParam).copyDeviceToEdit(devConf);
            if (locCurSoftwareFunction != null)
            {
                if (locCurSoftwareFunction.directScaling1Param != null) ((IEditableItem)locCurSoftwareFunction.directScaling1Param).copyDeviceToEdit(devConf);
                if (locCurSoftwareFunction.directScaling2Param != null) ((IEditableItem)locCurSoftwareFunction.directScaling2Param).copyDeviceToEdit(devConf);
            }
            if (locSupportsCurve && locCurSoftwareFunction != null && locCurSoftwareFunction.supportsCurve) ((IEditableItem)locCurves).copyDeviceToEdit(devConf);
        }

        /// <summary>
        /// True only when every checked part reports saved. A closed object reports true, unlike
        /// the other predicates here.
        /// </summary>
        bool IEditableItem.isSaved()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return true;
            }

            if (locHardwareParam != null && !((IEditableItem)locHardwareParam).isSaved()) return false;
            if (locFunctionParam != null && !((IEditableItem)locFunctionParam).isSaved()) return false;
            if (locMessageParam != null && !((IEditableItem)locMessageParam).isSaved()) return false;
            foreach (AI_Threshold thr in locThreshods)
            {
                if (thr.thresholdParam != null && !((IEditableItem)thr.thresholdParam).isSaved()) return false;
                if (thr.delayParam != null && !((IEditableItem)thr.delayParam).isSaved()) return false;
                if (thr.optionsParam != null && !((IEditableItem)thr.optionsParam).isSaved()) return false;
            }
            if (locCurSoftwareFunction != null)
            {
                if (locCurSoftwareFunction.directScaling1Param != null && !((IEditableItem)locCurSoftwareFunction.directScaling1Param).isSaved()) return false;
                if (locCurSoftwareFunction.directScaling2Param != null && !((IEditableItem)locCurSoftwareFunction.directScaling2Param).isSaved()) return false;
            }
            if (locSupportsCurve && locCurSoftwareFunction != null && locCurSoftwareFunction.supportsCurve && !((IEditableItem)locCurves).isSaved()) return false;

            return true;
        }

        /// <summary>
        /// True as soon as any checked part reports isDifferent. Thresholds and scaling parameters
        /// are checked only when present.
        /// </summary>
        bool IEditableItem.isDifferent()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            if (locHardwareParam != null && ((IEditableItem)locHardwareParam).isDifferent()) return true;
            if (locFunctionParam != null && ((IEditableItem)locFunctionParam).isDifferent()) return true;
            if (locMessageParam != null && ((IEditableItem)locMessageParam).isDifferent()) return true;
            foreach (AI_Threshold thr in locThreshods)
            {
                if (thr.thresholdParam != null && ((IEditableItem)thr.thresholdParam).isDifferent()) return true;
                if (thr.delayParam != null && ((IEditableItem)thr.delayParam).isDifferent()) return true;
                if (thr.optionsParam != null && ((IEditableItem)thr.optionsParam).isDifferent()) return true;
            }
            if (locCurSoftwareFunction != null)
            {
                if (locCurSoftwareFunction.directScaling1Param != null && ((IEditableItem)locCurSoftwareFunction.directScaling1Param).isDifferent()) return true;
                if (locCurSoftwareFunction.directScaling2Param != null && ((IEditableItem)locCurSoftwareFunction.directScaling2Param).isDifferent()) return true;
            }
            if (locSupportsCurve && locCurSoftwareFunction != null && locCurSoftwareFunction.supportsCurve && ((IEditableItem)locCurves).isDifferent()) return true;

            return false;
        }

        /// <summary>
        /// Disabling sets the function parameter's edit value to the first software function's
        /// description, when the list has one. Enabling leaves the value alone. The function
        /// parameter is always passed setDefault as false.
        /// </summary>
        void IEditableItem.setEnabled(bool value, bool setDefault, DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            locEnabled = value;
            if (!locEnabled)
            {
                if (locSoftwareFunctions != null && locSoftwareFunctions.Count > 0)
                {
                    locFunctionParam.setEditValue(locSoftwareFunctions[0].localizedDescription, null);
                }
            }
            ((IEditableItem)functionParam).setEnabled(value, false, devConf);
        }

        /// <summary>
        /// Returns this object's own flag, not the function parameter's state.
        /// </summary>
        bool IEditableItem.isEnabled()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return locEnabled;
        }

        /// <summary>
        /// An enabled input is always visible. A disabled one is hidden when not connected, and
        /// when connected it is shown only while isDifferent reports a difference.
        /// </summary>
        bool IEditableItem.isVisible(bool connected)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            if (locEnabled) return true;
            if (!connected) return false;
            return ((IEditableItem)this).isDifferent();
        }

        /// <summary>
        /// Only threshold indexes 1 and 2 are accepted, mapping to list positions 0 and 1; any
        /// other index gives false. The input must also be enabled and its current software
        /// function must support thresholds.
        /// </summary>
        bool IIOAlarm.isAlarmEnabled(int thresholdIndex)
        {
            if (!((IEditableItem)this).isEnabled()) return false;
            if (locCurSoftwareFunction == null) return false;
            if (!locCurSoftwareFunction.supportsThresholds) return false;

            if (thresholdIndex == 1 || thresholdIndex == 2)
            {
                GenericNumericParameter opt = locThreshods[thresholdIndex - 1].optionsParam;
                if (opt == null) return false;

                double numOpt;
                // If the options value parses, the alarm is off when none of the bits in mask 0xF0
                // are set. For example, 16 gives 16 & 0xF0 = 16, which is on, and 5 gives 0, which
                // is off. A value that does not parse leaves the alarm enabled.
                if (opt.parseNumeric(opt.editValue, out numOpt) && (((int)numOpt & 0xF0) == 0)) return false;
            }
            else return false;

            return true;
        }

        /// <summary>
        /// Returns the optional message parameter as it stands, null included.
        /// </summary>
        Parameter IIOAlarm.getMessageParameter()
        {
            return locMessageParam;
        }

        /// <summary>
        /// Builds two descriptions from the code name, the trimmed localized text and the
        /// function's edit value. For example, code name AI_CONTROLLER_1 with text Inlet and
        /// function value 2-Linear gives "AI_CONTROLLER_1 Inlet" padded to 28 characters plus
        /// "Linear", and the full form "AI_CONTROLLER_1 Inlet - Linear".
        /// </summary>
        private void createResourceDescription()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            string locDesc = locLocalizedDescription.Trim();

            string desc = locDesc;
            // With an empty localized text, the code name alone is used, without a trailing space.
            if (desc.Equals("")) desc = locCodeName; 
            else desc = locCodeName + " " + desc;

            // descCompl keeps the untruncated text. Only desc is clipped to 27 characters, so the
            // padding below always leaves at least one space before the function text.
            string descCompl = desc;
            if (desc.Length > 27) desc = desc.Substring(0, 27);

            if (locFunctionParam != null)
            {
                string fun = locFunctionParam.editValue;
                // Only text after the first '-' is kept. A value without '-' is used whole.
                int ind = fun.IndexOf("-");
                if (ind >= 0)
                {
                    fun = fun.Substring(ind + 1);
                }

                desc = desc.PadRight(28);
                desc += fun;

                descCompl += " - ";
                descCompl += fun;
            }

            // Without a function parameter, desc keeps its possibly clipped text without padding,
            // and descCompl gets no suffix.
            locResourceDescription = desc;
            locResourceShortDescription = descCompl;

            // Every owned parameter gets the bare localized text, without the code name, as its
            // extension.
            if (locHardwareParam != null) locHardwareParam.setExtension(locDesc);
            if (locFunctionParam != null) locFunctionParam.setExtension(locDesc);
            if (locMessageParam != null) locMessageParam.setExtension(locDesc);
            foreach (AI_Threshold thr in locThreshods)
            {
                if (thr.thresholdParam != null) thr.thresholdParam.setExtension(locDesc);
                if (thr.delayParam != null) thr.delayParam.setExtension(locDesc);
                if (thr.optionsParam != null) thr.optionsParam.setExtension(locDesc);
            }
        }

        /// <summary>
        /// Returns the padded, fixed-column form built by createResourceDescription.
        /// </summary>
        string IResource.description()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            return locResourceDescription;
        }

        /// <summary>
        /// Returns the untruncated "name text - function" form, which can be longer than
        /// description().
        /// </summary>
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

        /// <summary>
        /// Returns 0 for every instance, whatever its code name or index.
        /// </summary>
        int IResource.numericCode()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return 0;
            }
            return 0; // IO
        }
    }
}
