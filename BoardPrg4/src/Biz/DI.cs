/*
 * Represents one configurable digital input that is built from a comma-separated entry of a board
 * file. fromBrdFile parses that entry, looks up the referenced parameters by name and hooks into
 * changes of the function parameter, so the current software function is always recomputed from
 * its edit value. The value and edit operations pass each call on to the function, delay and
 * message parameters, to the one bit this item owns in the reverse parameter, and to the AND/OR
 * logics when they are supported. updateMenu rebuilds the reusable IO menu and refreshes the
 * resource description, which updateResourceMenu then hands on to the resource menu. After close()
 * every member logs an error and returns a default value instead of touching the cleared fields.
 */
using System;

using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Utility;

namespace BoardPrg4.Biz
{
    /// <summary>
    /// Represents a configurable Digital Input
    /// </summary>
    public class DI : Ilocalized, IValue, IEditableItem, IIOItem, IIOAlarm, IResource
    {
        /// <summary>
        /// Set only by close(). Every public member and interface method that checks it logs and
        /// returns a default: empty string, null, false, 0, or true in the case of isSaved.
        /// </summary>
        private bool locClosing;
        private string locCodeName;
        private string locAlias;
        private string locLocalizedDescription;
        private string locResourceDescription;
        private string locResourceShortDescription;
        private bool locIsVirtual;
        /// <summary>
        /// Parsed from the third underscore token of a DI_DITEL_ key, so "DI_DITEL_3_X" gives 3. It
        /// stays 0 for the virtual and controller kinds.
        /// </summary>
        private int locDitelIndex;
        private int locInternalIndex;
        private GenericNumericParameter locAnaFunParam;
        /// <summary>
        /// Several items can share this parameter, and this item owns only the bit at
        /// locReverseBitIndex. So every read or write below goes through getBit, setBit or resBit
        /// on a copy of the whole value and keeps the other bits unchanged.
        /// </summary>
        private BitsParameter locReverseParam;
        private int locReverseBitIndex;
        /// <summary>
        /// The one parameter fromBrdFile insists on: construction returns null without it. Most
        /// methods below use it without a null check.
        /// </summary>
        private GenericNumericParameter locFunctionParam;
        private GenericNumericParameter locDelayParam;
        private Parameter locMessageParam;
        /// <summary>
        /// Read from the eighth field of the entry when that field exists. When false, the logics
        /// object still exists but is left out of menus, resets, copies and comparisons.
        /// </summary>
        private bool locSupportsAndOrLogics;
        private AndOrLogics locLogics;
        private DI_SoftwareFunctions locSoftwareFunctions;
        /// <summary>
        /// Recomputed by funParameterModified from the function parameter's edit value. It is null
        /// when no software function's description matches that value.
        /// </summary>
        private DI_SoftwareFunction locCurSoftwareFunction;

        private Res_Menu locResourceMenu;
        private IO_Menu locMenu;

        /// <summary>
        /// Changed only through IEditableItem.setEnabled. It decides visibility, alarm enablement
        /// and the enabled state reported by the resource.
        /// </summary>
        private bool locEnabled;


        /// <summary>
        /// Logged by every guarded member when it is called after close().
        /// </summary>
        private const string ERR_OBJECT_CLOSED = "'DI' object already closed";


        /// <summary>
        /// Initializes a new instance of the <see cref="DI"/> class
        /// </summary>
        private DI()
        {
            locClosing = false;
            locCodeName = "";
            locAlias = "";
            locLocalizedDescription = "";
            locResourceDescription = "";
            locResourceShortDescription = "";

            locIsVirtual = false;
            locDitelIndex = 0;
            locInternalIndex = 0;
            locAnaFunParam = null;
            locReverseParam = null;
            locReverseBitIndex = 0;
            locFunctionParam = null;
            locDelayParam = null;
            locMessageParam = null;

            locSupportsAndOrLogics = false;
            // Created up front so that logics is non-null even for items that don't support AND/OR
            // logics.
            locLogics = new AndOrLogics();
            locSoftwareFunctions = null;
            locCurSoftwareFunction = null;

            locMenu = null;
            locResourceMenu = null;

            locEnabled = true;
        }

        /// <summary>
        /// <para>It can be called more than once.</para>
        /// <para>'DI' object closed when close() is called, every methods or properties return default values (null/false/0...)</para>
        /// </summary>
        public void close()
        {
            // A repeated call only logs and returns, so the cleanup below runs once.
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; } //❗❗❗

            locClosing = true;

            locCodeName = null;
            locAlias = null;
            locLocalizedDescription = null;
            locResourceDescription = null;
            locResourceShortDescription = null;
            locResourceMenu.close(); locResourceMenu = null;
            locMenu.close(); locMenu = null;
            locAnaFunParam = null;
            locReverseParam = null;
            // Removes the handler that fromBrdFile attached, so later changes to the shared
            // function parameter no longer call funParameterModified on this closed item.
            locFunctionParam.onModified -= funParameterModified;
            locFunctionParam = null;
            locDelayParam = null;
            locMessageParam = null;
            
            // Guarded because logics may already be null here.
            if (locLogics != null)
            {
                locLogics.close(); locLogics = null;
            }
            locSoftwareFunctions = null;
            locCurSoftwareFunction = null;
        }


        /// <summary>
        /// Code name of the item, as read from the .brd file
        /// </summary>
        public string codeName { get { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; } return locCodeName; } }

        /// <summary>
        /// Alias of the item, as read from the .brd file
        /// </summary>
        public string alias { get { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; } return locAlias; } }

        /// <summary>
        /// Localized description of the item
        /// </summary>
        public string localizedDescription { get { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; } return locLocalizedDescription; } }

        /// <summary>
        /// True for 'DI_VIRTUAL_..' items
        /// </summary>
        public bool isVirtual { get { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return false; } return locIsVirtual; } }

        /// <summary>
        /// Index taken from the code name of 'DI_DITEL_..' items
        /// </summary>
        public int ditelIndex { get { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return 0; } return locDitelIndex; } }

        /// <summary>
        /// Internal index, as read from the .brd file
        /// </summary>
        public int internalIndex { get { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return 0; } return locInternalIndex; } }


        /// <summary>
        /// Analog function fixed parameter to be copied into the analog function board file object (if not null)
        /// </summary>
        public GenericNumericParameter anaFunParam { get { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return null; } return locAnaFunParam; } }


        /// <summary>
        /// Reverse fixed parameter to be copied into the reverse object (if not null)
        /// </summary>
        public BitsParameter reverseParam { get { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return null; } return locReverseParam; } }
        /// <summary>
        /// Reverse bit index
        /// </summary>
        public int reverseBitIndex { get { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return 0; } return locReverseBitIndex; } }


        /// <summary>
        /// For 'DI_VIRTUAL_..' items the Function and Message parameters are editable, while the Delay parameter is fixed
        /// For 'DI_DITEL_..' items the Function and Delay parameters are editable, while the Message parameters is fixed
        /// For 'DI_CONTROLLER' items the Function parameter is editable, while the Delay and Message parameters are fixed
        /// </summary>
        public GenericNumericParameter functionParam { get { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return null; } return locFunctionParam; } }

        /// <summary>
        /// For 'DI_VIRTUAL_..' items the Function and Message parameters are editable, while the Delay parameter is fixed
        /// For 'DI_DITEL_..' items the Function and Delay parameters are editable, while the Message parameters is fixed
        /// For 'DI_CONTROLLER' items the Function parameter is editable, while the Delay and Message parameters are fixed
        /// </summary>
        public GenericNumericParameter delayParam { get { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return null; } return locDelayParam; } }

        /// <summary>
        /// For 'DI_VIRTUAL_..' items the Function and Message parameters are editable, while the Delay parameter is fixed
        /// For 'DI_DITEL_..' items the Function and Delay parameters are editable, while the Message parameters is fixed
        /// For 'DI_CONTROLLER' items the Function parameter is editable, while the Delay and Message parameters are fixed
        /// </summary>
        public Parameter messageParam { get { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return null; } return locMessageParam; } }


        
        /// <summary>
        /// If true the item supports the usage of AND/OR logics
        /// </summary>
        public bool supportsAndOrLogics { get { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return false; } return locSupportsAndOrLogics; } }
        /// <summary>
        /// Empty object if not supported (supportsAndOrLogic = false)
        /// </summary>
        public AndOrLogics logics { get { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return null; } return locLogics; } }


        /// <summary>
        /// If not null: the Software Function selected in the edit value of the function parameter
        /// </summary>
        public DI_SoftwareFunction curSoftwareFunction { get { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return null; } return locCurSoftwareFunction; } }


        /// <summary>
        /// Create an instance of the class 'DI' from the empty unique structure .brd file
        /// </summary>
        /// <param name="key">as "DI_VIRTUAL_..", "DI_DITEL_..", "DI_CONTROLLER_.."</param>
        public static DI fromBrdFile(string key, BrdFileManager brdFileManager, DI_SoftwareFunctions softwareFunctions, Parameters parameters, ErrorUtil errorMessages, Languages languages)
        {
            // Missing required inputs are only logged; nothing is added to errorMessages and null
            // is returned.
            if (brdFileManager == null) { Logger.LogError("brdFileManager is null"); return null; }
            if (parameters == null) { Logger.LogError("parameters is null"); return null; }
            if (key == null) { Logger.LogError("Key is null"); return null; }

            // Looks up the DI entry by key. When no entry comes back, null is returned without
            // adding an error here.
            BrdFileEntry e = brdFileManager.getEntry("DI", key, true, errorMessages, languages);
            if (e == null) { return null; }
            string value = e.value;
            string error = "";
            // One error text is built with %1 as the key, %2 as "DI" and %3 as the raw value, and
            // every format failure below reports it. If formatting throws, the text stays empty.
            try { error = brdFileManager.formatError(languages, e.row, "WrongKeyValue").Replace("%1", e.key).Replace("%2", "DI").Replace("%3", StringUtil.notNull(value)); } catch (System.Exception) { }
            if (value == null) { if (errorMessages != null) errorMessages.Add(error); return null; }

            // Fields by position: 0 internal index, 1 analog-function parameter name, 2 reverse
            // parameter name, 3 reverse bit index, 4 function parameter name, 5 delay parameter
            // name, 6 message parameter name, optional 7 logics flag, and 11 alias. At least seven
            // fields are required.
            string[] vals = value.Split(',');
            if (vals.Length < 7) { if (errorMessages != null) errorMessages.Add(error); return null; }

            // The private constructor supplies the defaults; only the fields parsed below are then
            // overwritten.
            DI res = new DI();
            res.locCodeName = key;
            res.locSoftwareFunctions = softwareFunctions;

            // The key prefix decides the kind of input. A key with none of the three accepted
            // prefixes is rejected with the format error.
            if (key.StartsWith("DI_VIRTUAL_")) { res.locIsVirtual = true; }
            else if (key.StartsWith("DI_DITEL_"))
            {
                string[] tokens = key.Split('_');
                // A DI_DITEL_ key must split into exactly four tokens, so "DI_DITEL_5_A" gives DI,
                // DITEL, 5, A and index 5. "DI_DITEL_5" has only three tokens and is rejected, as
                // is a non-numeric third token.
                if (tokens.Length != 4) { if (errorMessages != null) errorMessages.Add(error); return null; }
                int n; if (!NumberUtil.TryParse(tokens[2], out n)) { if (errorMessages != null) errorMessages.Add(error); return null; }
                res.locDitelIndex = n;
            }
            else if (!key.StartsWith("DI_CONTROLLER_")) { if (errorMessages != null) errorMessages.Add(error); return null; }

            // curIndex walks through the fields in order, and each read post-increments it, so
            // reads must stay in the order of the field layout.
            int curIndex = 0;

            // Parsed straight into the field through out. On failure the format error is reported
            // and null returned.
            if (!NumberUtil.TryParse(vals[curIndex++], out res.locInternalIndex)) { if (errorMessages != null) errorMessages.Add(error); return null; }

            string par;
            // An empty name means no parameter. A name that the collection can't resolve aborts
            // construction, but without adding a message to errorMessages.
            par = vals[curIndex++].Trim(); if (!par.Equals("")) { res.locAnaFunParam = (GenericNumericParameter)parameters[par]; if (res.locAnaFunParam == null) { return null; } }

            par = vals[curIndex++].Trim(); if (!par.Equals("")) { res.locReverseParam = (BitsParameter)parameters[par]; if (res.locReverseParam == null) { return null; } } // reverse param
            // The bit index field is always consumed to keep the positions aligned. It is parsed
            // only when a reverse parameter exists, so with no reverse parameter a blank or
            // non-numeric index is accepted.
            string revBitIndex = vals[curIndex++]; if (res.locReverseParam != null) if (!NumberUtil.TryParse(revBitIndex, out res.locReverseBitIndex)) { if (errorMessages != null) errorMessages.Add(error); return null; }

            // Unlike the other parameters, the function parameter is mandatory: both an empty name
            // and an unresolved name make the next line return null.
            par = vals[curIndex++].Trim(); if (!par.Equals("")) { res.locFunctionParam = (GenericNumericParameter)parameters[par]; }
            if (res.locFunctionParam == null) { return null; }

            // Delay and message are optional. Their presence decides which fields the menu and
            // value operations include.
            par = vals[curIndex++].Trim(); if (!par.Equals("")) { res.locDelayParam = (GenericNumericParameter)parameters[par]; if (res.locDelayParam == null) { return null; } }
            par = vals[curIndex++].Trim(); if (!par.Equals("")) { res.locMessageParam = parameters[par]; if (res.locMessageParam == null) { return null; } }

            // With eight or more fields the logics flag is present and must parse. Otherwise
            // supportsAndOrLogics stays false.
            if (vals.Length >= 8)
            {
                if (!NumberUtil.TryParse(vals[curIndex++], out res.locSupportsAndOrLogics)) { if (errorMessages != null) errorMessages.Add(error); return null; }
            }

            // Subscribes to changes of the function parameter, so that each modification refreshes
            // curSoftwareFunction. close() removes this handler again.
            res.locFunctionParam.onModified += res.funParameterModified;

            // The alias is taken from field 11 by fixed index and only when at least twelve fields
            // exist. Fields 8 to 10 are not read here.
            if (vals.Length >= 12)
            {
                res.locAlias = vals[11].Trim();
            }

            ((Ilocalized)res).onLanguageChange(brdFileManager, languages, errorMessages);

            // The menu is created after the language change has filled the localized and resource
            // descriptions, and it uses the code name as its key.
            res.locMenu = new IO_Menu(res.codeName, brdFileManager, errorMessages, languages);

            // force call
            res.funParameterModified(res.locFunctionParam, null);

            // Created after the forced call has set curSoftwareFunction from the initial edit
            // value. updateResourceMenu later fills its description.
            res.locResourceMenu = new Res_Menu(res.codeName, brdFileManager, errorMessages, languages);

            return res;
        }


        /// <summary>
        /// Rebuilds the menu of the item with its visible parameters, reverse bit and logics
        /// </summary>
        /// <param name="connected">tells if it creates the menu for the connected device or for the disconnected device</param>
        public IO_Menu updateMenu(CustomCharSets charSets, bool connected)
        {
            // On a closed item this returns null, so callers must check the result.
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return null; } //❗❗❗

            // The same IO_Menu instance is reused. reinit clears it, so parameters, reverse bit
            // and logics are rebuilt from scratch on every call.
            locMenu.reinit();
            locMenu.underlyingItem = this;

            // No null check is needed here, because construction guarantees the function
            // parameter.
            if (((IEditableItem)locFunctionParam).isVisible(connected))
            { locMenu.parameters.Add(locFunctionParam); }

            if (locDelayParam != null)
            {
                if (((IEditableItem)locDelayParam).isVisible(connected))
                { locMenu.parameters.Add(locDelayParam); }
            }

            if (locMessageParam != null)
            {
                if (((IEditableItem)locMessageParam).isVisible(connected))
                { locMenu.parameters.Add(locMessageParam); }
            }

            if (locReverseParam != null)
            {
                // The reverse bit is added when the parameter itself is visible, or when connected
                // and the owned bit differs between the edit and device values. For example, an
                // edit bit of false with a device bit of true forces the checkbox to show.
                bool add = ((IEditableItem)locReverseParam).isVisible(connected);
                if (!add)
                {
                    if (connected && locReverseParam.getBit(locReverseBitIndex, locReverseParam.editValue) != locReverseParam.getBit(locReverseBitIndex, locReverseParam.deviceValue))
                    {
                        // can happen when the software function (e.g.: AI_..._FUN) is modified by the user when settings are done from the physical panel (so there is no call to 'copyDeviceToEdit')
                        add = true; // reverse checkbox IS VISIBLE because device value id different from edit/default value: it has to be visible!
                    }
                }
                if (add)
                {
                    // The menu receives both the shared parameter and the bit index, so the
                    // checkbox toggles only this item's bit.
                    locMenu.reverseParameter = locReverseParam; locMenu.reverseBitIndex = locReverseBitIndex; // reverse
                }
            }

            if (locSupportsAndOrLogics)
            {
                if (((IEditableItem)locLogics).isVisible(connected))
                {
                    locMenu.listOfLogics.Add(locLogics);
                }
            }


            // The description is rebuilt first so that the menu text shows the current function
            // edit value and not a stale one.
            createResourceDescription();
            locMenu.localizedDescription = ((IResource)this).description();

            return locMenu;
        }

        /// <summary>
        /// following the call to method 'updateMenu' it is possible to retrieve the resource menu
        /// </summary>
        public Res_Menu updateResourceMenu()
        {
            // Returns the description from the last createResourceDescription call. Calling
            // updateMenu first makes it reflect the current function edit value.
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return null; }

            locResourceMenu.underlyingItem = this;
            locResourceMenu.localizedDescription = ((IResource)this).description();
            return locResourceMenu;
        }


        /// <summary>
        /// Handler for onModified of the function parameter, also called directly by fromBrdFile.
        /// The sender and arguments are ignored, and the state is read from locFunctionParam.
        /// </summary>
        private void funParameterModified(object sender, ParameterModifiedEventArgs e)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; } //❗❗❗

            // Reset first, so a missing list, an empty edit value or no match all leave null
            // instead of a stale function.
            locCurSoftwareFunction = null;
            if (locSoftwareFunctions != null)
            {
                string funDescr = locFunctionParam.editValue;
                if (funDescr != null && !funDescr.Equals(""))
                {
                    // Uses a case-sensitive, culture-aware string.Compare of each localized
                    // description with the edit value. The first matching software function wins,
                    // and the search stops there.
                    foreach (DI_SoftwareFunction sf in locSoftwareFunctions)
                        if (string.Compare(sf.localizedDescription, funDescr) == 0)
                        {
                            locCurSoftwareFunction = sf; return;
                        }
                }
            }
        }


        #region ToString and Ilocalized implementation and IValue implementation and IIOItem implementation and IEditableItem implementation

        public override string ToString()
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; } //❗❗❗
            // Returns the code name that fromBrdFile took from the key.
            return locCodeName;
        }


        void Ilocalized.onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; } //❗❗❗

            if (brdFileManager == null) { Logger.LogError("No brdFileManager"); return; }
            if (languages == null) { Logger.LogError("No brdFileManager"); return; }

            // The description is looked up by code name. The resource description is then rebuilt,
            // because it embeds the localized text.
            locLocalizedDescription = brdFileManager.getMessage(languages, locCodeName, false, errorMessages);

            createResourceDescription();
        }

        /// <summary>
        /// Default clears this item's reverse bit, and isDefault treats a set bit as non-default.
        /// The function parameter is reset after the other parts.
        /// </summary>
        void IValue.setToDefaultValue(DeviceConfiguration devConf)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; } //❗❗❗

            if (locDelayParam != null) { ((IValue)locDelayParam).setToDefaultValue(devConf); }
            if (locMessageParam != null) { ((IValue)locMessageParam).setToDefaultValue(devConf); }
            if (locReverseParam != null)
            {
                string val = locReverseParam.editValue;
                // Clears only the owned bit in a copy of the edit value and writes the copy back,
                // so the other items' bits in the shared parameter stay as they were.
                locReverseParam.resBit(locReverseBitIndex, ref val);
                locReverseParam.setEditValue(val, devConf.charSets);
            }
            if (locSupportsAndOrLogics) { ((IValue)locLogics).setToDefaultValue(devConf); }
            ((IValue)locFunctionParam).setToDefaultValue(devConf);
        }
        /// <summary>
        /// Minimum clears the reverse bit, the same as default.
        /// </summary>
        void IValue.setToMinimunValue(DeviceConfiguration devConf)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; } //❗❗❗

            if (locDelayParam != null) { ((IValue)locDelayParam).setToMinimunValue(devConf); }
            if (locMessageParam != null) { ((IValue)locMessageParam).setToMinimunValue(devConf); }
            if (locReverseParam != null)
            {
                string val = locReverseParam.editValue;
                locReverseParam.resBit(locReverseBitIndex, ref val);
                locReverseParam.setEditValue(val, devConf.charSets);
            }
            if (locSupportsAndOrLogics) { ((IValue)locLogics).setToMinimunValue(devConf); }
            ((IValue)locFunctionParam).setToMinimunValue(devConf);
        }
        /// <summary>
        /// Maximum sets the reverse bit instead of clearing it.
        /// </summary>
        void IValue.setToMaximumValue(DeviceConfiguration devConf)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; } //❗❗❗

            if (locDelayParam != null) { ((IValue)locDelayParam).setToMaximumValue(devConf); }
            if (locMessageParam != null) { ((IValue)locMessageParam).setToMaximumValue(devConf); }
            if (locReverseParam != null)
            {
                string val = locReverseParam.editValue;
                locReverseParam.setBit(locReverseBitIndex, ref val);
                locReverseParam.setEditValue(val, devConf.charSets);
            }
            if (locSupportsAndOrLogics) { ((IValue)locLogics).setToMaximumValue(devConf); }
            ((IValue)locFunctionParam).setToMaximumValue(devConf);
        }
        void IValue.setToRandomValue(DeviceConfiguration devConf)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; } //❗❗❗

            if (locDelayParam != null) { ((IValue)locDelayParam).setToRandomValue(devConf); }
            if (locMessageParam != null) { ((IValue)locMessageParam).setToRandomValue(devConf); }
            if (locReverseParam != null)
            {
                string val = locReverseParam.editValue;
                // Math.Round to zero decimals with the default midpoint-to-even rule: values up to
                // 0.5 give 0 and clear the bit, larger values give 1 and set it.
                if (System.Math.Round(NumberUtil.random(0d, 1d), 0) == 0)
                {
                    locReverseParam.resBit(locReverseBitIndex, ref val);
                }
                else
                {
                    locReverseParam.setBit(locReverseBitIndex, ref val);
                }
                locReverseParam.setEditValue(val, devConf.charSets);
            }
            if (locSupportsAndOrLogics) { ((IValue)locLogics).setToRandomValue(devConf); }
            ((IValue)locFunctionParam).setToRandomValue(devConf);
        }
        bool IValue.isDefault(DeviceConfiguration devConf)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return false; }//❗❗❗

            // Returns false at the first part that isn't at its default, in the order function,
            // delay, message, reverse bit, logics.
            if (locFunctionParam != null) { if (!((IValue)locFunctionParam).isDefault(devConf)) { return false; } }
            if (locDelayParam != null) { if (!((IValue)locDelayParam).isDefault(devConf)) { return false; } }
            if (locMessageParam != null) { if (!((IValue)locMessageParam).isDefault(devConf)) { return false; } }
            // For the reverse part, default means the owned bit is cleared in the edit value.
            if (locReverseParam != null) { if (locReverseParam.getBit(locReverseBitIndex, locReverseParam.editValue)) { return false; } }
            if (locSupportsAndOrLogics) { if (!((IValue)locLogics).isDefault(devConf)) { return false; } }
            return true;
        }


        bool IIOItem.isFunAtDisabledValue()
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return false; } //❗❗❗
            // True only when the current function is the same object as the first entry of the
            // list. setEnabled also treats that first entry as the disabled function. It is false
            // when no function is selected or the list is missing or empty.
            return (locCurSoftwareFunction == null || locSoftwareFunctions == null || locSoftwareFunctions.Count == 0) ? false : ((object)locCurSoftwareFunction == (object)locSoftwareFunctions[0]);
        }
        bool IIOItem.isDifferent() { return ((IEditableItem)this).isDifferent(); }
        /// <summary>
        /// The protection level of the whole item is the level of its function parameter.
        /// </summary>
        ProtectionLevel IIOItem.getProtectionLevel() { return locFunctionParam.protectionLevel; }
        void IIOItem.setToDefaultValue(DeviceConfiguration devConf)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; } //❗❗❗

            ((IValue)this).setToDefaultValue(devConf);
        }
        void IIOItem.copyDeviceToEdit(DeviceConfiguration devConf)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; } //❗❗❗

            ((IEditableItem)this).copyDeviceToEdit(devConf);
        }


        /// <summary>
        /// Each part copies its edit value into its saved value. For the reverse bit, only this
        /// item's bit is copied from the edit value onto the saved value, and the other bits keep
        /// their saved state.
        /// </summary>
        void IEditableItem.copyEditToSaved(DeviceConfiguration devConf)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; } //❗❗❗

            if (locDelayParam != null) { ((IEditableItem)locDelayParam).copyEditToSaved(devConf); }
            if (locMessageParam != null) { ((IEditableItem)locMessageParam).copyEditToSaved(devConf); }
            if (locReverseParam != null)
            {
                string val = locReverseParam.savedValue;
                if (!locReverseParam.getBit(locReverseBitIndex, locReverseParam.editValue))
                {
                    locReverseParam.resBit(locReverseBitIndex, ref val);
                }
                else
                {
                    locReverseParam.setBit(locReverseBitIndex, ref val);
                }
                locReverseParam.setSavedValue(val, devConf.charSets);
            }
            if (locSupportsAndOrLogics) { ((IEditableItem)locLogics).copyEditToSaved(devConf); }
            ((IEditableItem)locFunctionParam).copyEditToSaved(devConf);
        }
        /// <summary>
        /// Loads the device state into the edit values of all parts. For the reverse parameter,
        /// only the owned bit is taken from the device value.
        /// </summary>
        void IEditableItem.copyDeviceToEdit(DeviceConfiguration devConf)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; } //❗❗❗

            if (locDelayParam != null) { ((IEditableItem)locDelayParam).copyDeviceToEdit(devConf); }
            if (locMessageParam != null) { ((IEditableItem)locMessageParam).copyDeviceToEdit(devConf); }
            if (locReverseParam != null)
            {
                string val = locReverseParam.editValue;
                if (!locReverseParam.getBit(locReverseBitIndex, locReverseParam.deviceValue))
                {
                    locReverseParam.resBit(locReverseBitIndex, ref val);
                }
                else
                {
                    locReverseParam.setBit(locReverseBitIndex, ref val);
                }
                locReverseParam.setEditValue(val, devConf.charSets);
            }
            if (locSupportsAndOrLogics) { ((IEditableItem)locLogics).copyDeviceToEdit(devConf); }
            ((IEditableItem)locFunctionParam).copyDeviceToEdit(devConf);
        }

        /// <summary>
        /// Saved means every part's edit value equals its saved value. The reverse part compares
        /// only the owned bit.
        /// </summary>
        bool IEditableItem.isSaved()
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return true; } //❗❗❗

            if (!((IEditableItem)locFunctionParam).isSaved()) { return false; }
            if (locDelayParam != null) { if (!((IEditableItem)locDelayParam).isSaved()) { return false; } }
            if (locMessageParam != null) { if (!((IEditableItem)locMessageParam).isSaved()) { return false; } }
            if (locReverseParam != null) { if (locReverseParam.getBit(locReverseBitIndex, locReverseParam.editValue) != locReverseParam.getBit(locReverseBitIndex, locReverseParam.savedValue)) { return false; } }
            if (locSupportsAndOrLogics) { if (!((IEditableItem)locLogics).isSaved()) { return false; } }
            return true;
        }
        /// <summary>
        /// Different means some part's edit value differs from its device value. This is the same
        /// bit-level comparison that updateMenu uses to force the reverse checkbox.
        /// </summary>
        bool IEditableItem.isDifferent()
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return false; } //❗❗❗

            if (((IEditableItem)locFunctionParam).isDifferent()) { return true; }
            if (locDelayParam != null) { if (((IEditableItem)locDelayParam).isDifferent()) { return true; } }
            if (locMessageParam != null) { if (((IEditableItem)locMessageParam).isDifferent()) { return true; } }
            if (locReverseParam != null) { if (locReverseParam.getBit(locReverseBitIndex, locReverseParam.editValue) != locReverseParam.getBit(locReverseBitIndex, locReverseParam.deviceValue)) { return true; } }
            if (locSupportsAndOrLogics) { if (((IEditableItem)locLogics).isDifferent()) { return true; } }
            return false;
        }

        /// <summary>
        /// When disabling with a non-empty function list, the function edit value is set to the
        /// first entry's description. The enabled state is then passed on to the function parameter
        /// with the same arguments.
        /// </summary>
        void IEditableItem.setEnabled(bool value, bool setDefault, DeviceConfiguration devConf)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; } //❗❗❗

            locEnabled = value;
            if (!locEnabled)
            {
                if (locSoftwareFunctions != null)
                {
                    if (locSoftwareFunctions.Count > 0) { locFunctionParam.setEditValue(locSoftwareFunctions[0].localizedDescription, null); } // first element is the disabled one
                }
            }
            ((IEditableItem)functionParam).setEnabled(value, setDefault, devConf);
        }
        bool IEditableItem.isEnabled() { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return false; } return locEnabled; }

        /// <summary>
        /// An enabled item is always visible. A disabled item is hidden when disconnected, and when
        /// connected it is shown only while some edit value differs from the device value.
        /// </summary>
        bool IEditableItem.isVisible(bool connected)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return false; } //❗❗❗
            if (locEnabled) { return true; }
            if (!connected) { return false; }
            return ((IEditableItem)this).isDifferent();
        }

        #endregion

        #region IIOAlarm implementation

        /// <summary>
        /// The threshold index is not used. The alarm counts as enabled only for an enabled item
        /// whose current software function exists and is flagged as a generic alarm.
        /// </summary>
        bool IIOAlarm.isAlarmEnabled(int thresholdIndex)
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return false; } //❗❗❗
            if (!((IEditableItem)this).isEnabled()) { return false; }
            if (locCurSoftwareFunction == null) { return false; }
            if (!locCurSoftwareFunction.isGenericAlarm) { return false; }
            return true;
        }

        /// <summary>
        /// Returns null when the entry named no message parameter.
        /// </summary>
        Parameter IIOAlarm.getMessageParameter() { return locMessageParam; }

        #endregion


        /// <summary>
        /// Builds two labels. Example: code "DI_VIRTUAL_1", description "Door" and function edit
        /// value "2-Alarm". The long label is "DI_VIRTUAL_1 Door" padded with 11 spaces to 28
        /// characters followed by "Alarm". The short label is "DI_VIRTUAL_1 Door - Alarm".
        /// </summary>
        private void createResourceDescription()
        {
            if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return; } //❗❗❗

            string tokDescr = locLocalizedDescription.Trim();
            string locRes = tokDescr;
            // Without a localized description, both labels start with the code name alone.
            if (locRes.Equals("")) { locRes = locCodeName; }
            else { locRes = locCodeName + ' ' + locRes; }
            string locShortRes = locRes;
            // Cutting to 27 characters and then padding to 28 leaves at least one space, so the
            // function text always starts at column 28 of the long label.
            if (locRes.Length > 27) { locRes = locRes.Substring(0, 27); }

            if (locFunctionParam != null)
            {
                string fn = locFunctionParam.editValue;
                // Only the text after the first '-' of the function edit value is kept. Without a
                // '-', the whole value is used.
                int x = fn.IndexOf('-');
                if (x >= 0)
                {
                    fn = fn.Substring(x + 1);
                }
                locRes = locRes.PadRight(28);
                locRes += fn;

                locShortRes += " - ";
                locShortRes += fn;
            }

            this.locResourceDescription = locRes;
            this.locResourceShortDescription = locShortRes;

            // The trimmed localized description, without the code name, is passed to each present
            // parameter as its extension.
            if (locFunctionParam != null) locFunctionParam.setExtension(tokDescr);
            if (locDelayParam != null) locDelayParam.setExtension(tokDescr);
            if (locMessageParam != null) locMessageParam.setExtension(tokDescr);
        }


        #region IResource implementation

        string IResource.description() { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; } return locResourceDescription; }
        string IResource.shortDescription() { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; } return locResourceShortDescription; }
        bool IResource.isEnabled() { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return false; } return locEnabled; }
        string IResource.codeName() { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return ""; } return locCodeName; }
        /// <summary>
        /// OR-ing with 0 leaves the value unchanged, so the numeric code equals the internal index
        /// read from the first field.
        /// </summary>
        int IResource.numericCode() { if (locClosing) { Logger.LogError(ERR_OBJECT_CLOSED); return 0; } return 0 | internalIndex; }

        #endregion
    }
}
