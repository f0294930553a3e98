/*
 * Models a timer read from one line of the "TIMERS" section of the board file. A timer has a
 * function parameter and two conditions, each condition being a pair of optional format and delay
 * parameters with its own AND/OR logic. fromBrdFile validates that line, looks up the named
 * parameters in the given Parameters collection, and builds the localized description and the
 * menu. The value, edit and save operations fan out to the function parameter and to every present
 * part of each condition, so the timer counts as default, saved or changed according to its parts.
 * Parameters are only referenced, while the condition logics and the menu are closed with the
 * timer.
 */
using System;
using System.Collections.Generic;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz
{
    /// <summary>
    /// One timer condition. Either parameter may be null when its field in the board line is empty;
    /// the AndOrLogics instance is created and owned by this condition.
    /// </summary>
    public class TIMER_condition
    {
        private bool locClosing;
        private Parameter locFormatParam;
        private Parameter locDelayParam;
        private AndOrLogics locLogics;

        public TIMER_condition(Parameter formatParam, Parameter delayParam)
        {
            locClosing = false;
            locFormatParam = formatParam;
            locDelayParam = delayParam;
            // Created here and closed in close, while the two parameters are only referenced and
            // are left open by close.
            locLogics = new AndOrLogics();
        }

        public void close()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            locClosing = true;
            locFormatParam = null;
            locDelayParam = null;
            locLogics.close();
            locLogics = null;
        }

        //properties
        public Parameter formatParam
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locFormatParam;
            }
        }

        public Parameter delayParam
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locDelayParam;
            }
        }

        public AndOrLogics logics
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locLogics;
            }
        }

        //methods
        public override string ToString()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }

            // Null parameters become empty text, so a null format and a delay named "D1" give "
            // D1", with a leading space.
            return (locFormatParam == null ? "" : locFormatParam.codeName) + " " + (locDelayParam == null ? "" : locDelayParam.codeName);
        }

        //constant data
        private const string ERR_OBJECT_CLOSED = "'TIMER_condition' object already closed";
    }

    public class Timer : Ilocalized, IValue, IEditableItem, IIOItem, IResource
    {
        private bool locClosing;
        private string locCodeName;
        private int locInternalIndex;
        private string locLocalizedDescription;
        private Parameter locFunctionParam;
        /// <summary>
        /// fromBrdFile fills this with exactly two conditions: the first with logic key
        /// "TimerSetLogic", the second with "TimerResLogic".
        /// </summary>
        private List<TIMER_condition> locConditions;
        private IO_Menu locMenu;
        /// <summary>
        /// Starts true. setEnabled changes it, and isVisible uses it to decide whether the timer is
        /// always shown.
        /// </summary>
        private bool locEnabled;

        public Timer()
        {
            locClosing = false;
            locCodeName = "";
            locInternalIndex = 0;
            locLocalizedDescription = "";
            locFunctionParam = null;
            locConditions = new List<TIMER_condition>();
            locMenu = null;
            locEnabled = true;
        }

        public void close()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            locClosing = true;

            //don't close referenced parameters as they are external and the place where to close them
            //is in the Parameters biz class
            locCodeName = null;
            locLocalizedDescription = null;
            locMenu.close();
            locMenu = null;
            locFunctionParam = null;
            // Conditions are closed one by one, which closes their logics, before the list is
            // cleared and dropped.
            foreach (TIMER_condition item in locConditions)
                item.close();
            locConditions.Clear();
            locConditions = null;
        }

        //properties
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

        public Parameter functionParam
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

        public List<TIMER_condition> conditions
        {
            get
            {
                if (locClosing)
                {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locConditions;
            }
        }

        //static function to obtain the one line of information in the IN_FILE, that we have already checked
        public static Timer fromBrdFile(string key, BrdFileManager brdFileManager, Parameters parameters, ErrorUtil errorMessages, Languages languages)
        {
            //sanity checks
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

            //1) obtain the whole line associated with the key
            BrdFileEntry frame = brdFileManager.getEntry("TIMERS", key, true, errorMessages, languages);
            // A missing entry returns null without adding errMsg here; getEntry is given the error
            // list and languages itself.
            if (frame == null)//not found?
                return null;

            //2) get all values
            string value = frame.value;

            // error messages
            String errMsg = "";
            // The message is built before any validation so that every later failure adds the same
            // text. The placeholders take the key, the section name and the raw value. If
            // formatting throws, errMsg stays empty and failures still add it.
            try
            {
                errMsg = brdFileManager.formatError(languages,
                    frame.row, "WrongKeyValue").Replace("%1", frame.key).Replace("%2", "TIMERS").
                    Replace("%3", StringUtil.notNull(value));
            }
            catch (Exception)
            {
            }

            if (value == null)
            {
                //sanity checks
                if (errorMessages != null)
                    errorMessages.Add(errMsg);
                return null;
            }

            // Example: "F1,P1,D1,,D2" splits into five fields: the function parameter, condition
            // 0's format and delay, then condition 1's format and delay. Here condition 1 has no
            // format parameter. Fields after the fifth are ignored, and fewer than five reject the
            // line.
            var embValues = value.Split(new char[] { ',' });
            if (embValues.Length < 5)//not enough parameters?
            {
                if (errorMessages != null)
                    errorMessages.Add(errMsg);
                return null;
            }

            //3) create our object and update it
            var item = new Timer();

            //3.1) codeName
            item.locCodeName = key;

            //correct format?
            if (!key.StartsWith(BrdFileManager.KEY_TIMER))
            {
                //sanity checks
                if (errorMessages != null)
                    errorMessages.Add(errMsg);
                return null;
            }
            //3.2) internal index
            Int32 value2 = 0;
            // The text after the KEY_TIMER prefix must parse as a number; a key that is the prefix
            // followed by "3" gives 3.
            if (!NumberUtil.TryParse(key.Substring(BrdFileManager.KEY_TIMER.Length), out value2))
            {
                //sanity checks
                if (errorMessages != null)
                    errorMessages.Add(errMsg);
                return null;
            }

            // The number in the key counts from 1, so the "3" above becomes internalIndex 2.
            item.locInternalIndex = value2 - 1;

            //4) get the function parameter
            int emb = 0, i;
            // Field 0 names the function parameter, which is required. An empty name adds errMsg,
            // and the null check below then rejects the line; a named but unknown parameter is
            // rejected by the same check.
            string sCodeName = embValues[emb++].Trim();
            if (!sCodeName.Equals(""))
            {
                item.locFunctionParam = parameters[sCodeName];
            }
            else if (errorMessages != null)
                errorMessages.Add(errMsg);
            if (item.locFunctionParam == null)
                return null;    //error already notified

            //5) get all conditions
            for (i = 0; i < 2; i++)
            {
                Parameter formatParam = null, delayParam = null;

                // emb keeps advancing across iterations, so condition 0 reads fields 1 and 2 and
                // condition 1 reads fields 3 and 4. The length check above guarantees all of them
                // exist.
                sCodeName = embValues[emb++].Trim();
                if (!sCodeName.Equals(""))
                {
                    // A named but unknown parameter rejects the whole timer; only an empty field
                    // may leave a condition parameter null.
                    formatParam = parameters[sCodeName];
                    if (formatParam == null)
                        return null;    //error already notified
                }

                sCodeName = embValues[emb++].Trim();
                if (!sCodeName.Equals(""))
                {
                    delayParam = parameters[sCodeName];
                    if (delayParam == null)
                        return null;    //error already notified
                }
                var newCondition = new TIMER_condition(formatParam, delayParam);
                item.locConditions.Add(newCondition);

                // The logic's message key depends only on the condition's position.
                switch (i)
                {
                    case 0:
                        newCondition.logics.messageKey = "TimerSetLogic";
                        break;
                    case 1:
                        newCondition.logics.messageKey = "TimerResLogic";
                        break;
                }
            }

            //6) localization
            ((Ilocalized)item).onLanguageChange(brdFileManager, languages, errorMessages);
            // Localization runs before the menu is built, and the menu is keyed by the timer's
            // code name, which is the board key.
            item.locMenu = new IO_Menu(item.codeName, brdFileManager, errorMessages, languages);

            return item;
        }

        //methods
        public IO_Menu updateMenu(CustomCharSets charSets, bool connected)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return null;
            }

            // The same menu object is reused: it is reinitialised and refilled with this timer on
            // each call, so its contents follow the visibility for the connection state passed in.
            locMenu.reinit();
            locMenu.underlyingItem = this;
            // Visibility is checked per part, so a hidden function parameter does not hide the
            // conditions. Parameters are added in order: the function parameter, then each
            // condition's format and delay; logics go to a separate list.
            if (((IEditableItem)locFunctionParam).isVisible(connected))
                locMenu.parameters.Add(locFunctionParam);

            foreach (TIMER_condition condition in conditions)
            {
                if (condition.formatParam != null && ((IEditableItem)condition.formatParam).isVisible(connected))
                    locMenu.parameters.Add(condition.formatParam);
                if (condition.delayParam != null && ((IEditableItem)condition.delayParam).isVisible(connected))
                    locMenu.parameters.Add(condition.delayParam);
                if (((IEditableItem)condition.logics).isVisible(connected))
                    locMenu.listOfLogics.Add(condition.logics);
            }

            // The stored description keeps the message text as read in onLanguageChange; only the
            // copy shown in the menu is trimmed.
            locMenu.localizedDescription = locLocalizedDescription.Trim();
            return locMenu;
        }

        public override string ToString()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            return locCodeName;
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

            // Looked up by the timer's code name in the given language; the caller's error list is
            // passed through to the lookup.
            locLocalizedDescription = brdFileManager.getMessage(languages, locCodeName, false, errorMessages);
        }

        #region IValue:

        void IValue.setToDefaultValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // Conditions are reset first and the function parameter last, skipping absent
            // condition parts. The function parameter is used without a null check; fromBrdFile
            // returns null whenever it is missing, so any timer built there has one.
            foreach (TIMER_condition condition in locConditions)
            {
                if (condition.formatParam != null)
                    ((IValue)condition.formatParam).setToDefaultValue(devConf);
                if (condition.delayParam != null)
                    ((IValue)condition.delayParam).setToDefaultValue(devConf);
                if (condition.logics != null)
                    ((IValue)condition.logics).setToDefaultValue(devConf);
            }
            ((IValue)locFunctionParam).setToDefaultValue(devConf);
        }

        /// <summary>
        /// Same order and skipping as setToDefaultValue, driving every part to its minimum.
        /// </summary>
        void IValue.setToMinimunValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            foreach (TIMER_condition condition in locConditions)
            {
                if (condition.formatParam != null)
                    ((IValue)condition.formatParam).setToMinimunValue(devConf);
                if (condition.delayParam != null)
                    ((IValue)condition.delayParam).setToMinimunValue(devConf);
                if (condition.logics != null)
                    ((IValue)condition.logics).setToMinimunValue(devConf);
            }
            ((IValue)locFunctionParam).setToMinimunValue(devConf);
        }

        /// <summary>
        /// Same order and skipping as setToDefaultValue, driving every part to its maximum.
        /// </summary>
        void IValue.setToMaximumValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            foreach (TIMER_condition condition in locConditions)
            {
                if (condition.formatParam != null)
                    ((IValue)condition.formatParam).setToMaximumValue(devConf);
                if (condition.delayParam != null)
                    ((IValue)condition.delayParam).setToMaximumValue(devConf);
                if (condition.logics != null)
                    ((IValue)condition.logics).setToMaximumValue(devConf);
            }
            ((IValue)locFunctionParam).setToMaximumValue(devConf);
        }

        /// <summary>
        /// Same order and skipping as setToDefaultValue, giving every part a random value.
        /// </summary>
        void IValue.setToRandomValue(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            foreach (TIMER_condition condition in locConditions)
            {
                if (condition.formatParam != null)
                    ((IValue)condition.formatParam).setToRandomValue(devConf);
                if (condition.delayParam != null)
                    ((IValue)condition.delayParam).setToRandomValue(devConf);
                if (condition.logics != null)
                    ((IValue)condition.logics).setToRandomValue(devConf);
            }
            ((IValue)locFunctionParam).setToRandomValue(devConf);
        }

        bool IValue.isDefault(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            // Checks the function parameter first and stops at the first part that is not at its
            // default. Returns true only when every present part is at its default, including when
            // all condition parts are null.
            if (locFunctionParam != null && !((IValue)locFunctionParam).isDefault(devConf))
                return false;

            foreach (TIMER_condition condition in locConditions)
            {
                if (condition.formatParam != null)
                {
                    if (!((IValue)condition.formatParam).isDefault(devConf))
                        return false;
                }
                if (condition.delayParam != null)
                {
                    if (!((IValue)condition.delayParam).isDefault(devConf))
                        return false;
                }
                if (condition.logics != null)
                {
                    if (!((IValue)condition.logics).isDefault(devConf))
                        return false;
                }
            }

            return true;
        }

        #endregion

        #region IIOItem

        bool IIOItem.isFunAtDisabledValue()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            // Tied to setEnabled, which sets the function parameter to its minimum when disabling,
            // so a timer just disabled there reads true here.
            return locFunctionParam.isAtMinimumValue();
        }
        bool IIOItem.isDifferent()
        {
            // Routes to the IEditableItem version, which reports a difference if any part differs.
            return ((IEditableItem)this).isDifferent();
        }

        ProtectionLevel IIOItem.getProtectionLevel()
        {
            // Protection level comes from the function parameter alone; the condition parameters
            // are not consulted.
            return locFunctionParam.protectionLevel;
        }

        /// <summary>
        /// Routes to the IValue version, so the reset order and null skipping are the same.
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

        void IIOItem.copyDeviceToEdit(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            ((IEditableItem)this).copyDeviceToEdit(devConf);
        }

        #endregion

        #region IResource

        string IResource.codeName()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            return locCodeName;
        }

        string IResource.description()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            return localizedDescription;
        }

        string IResource.shortDescription()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return "";
            }
            return localizedDescription;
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

        int IResource.numericCode()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return 0;
            }
            // Returns 0 in both branches, unlike ThresholdStatus, which derives a code from the
            // related input's index.
            return 0;
        }
        #endregion

        #region IEditableItem
        void IEditableItem.copyEditToSaved(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // Saves every present condition part, then the function parameter, in the same order
            // as the IValue operations.
            foreach (TIMER_condition condition in locConditions)
            {
                if (condition.formatParam != null)
                    ((IEditableItem)condition.formatParam).copyEditToSaved(devConf);
                if (condition.delayParam != null)
                    ((IEditableItem)condition.delayParam).copyEditToSaved(devConf);
                if (condition.logics != null)
                    ((IEditableItem)condition.logics).copyEditToSaved(devConf);
            }
            ((IEditableItem)locFunctionParam).copyEditToSaved(devConf);
        }

        void IEditableItem.copyDeviceToEdit(DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }

            // Loads device values into every present condition part, then the function parameter;
            // IIOItem.copyDeviceToEdit routes here.
            foreach (TIMER_condition condition in locConditions)
            {
                if (condition.formatParam != null)
                    ((IEditableItem)condition.formatParam).copyDeviceToEdit(devConf);
                if (condition.delayParam != null)
                    ((IEditableItem)condition.delayParam).copyDeviceToEdit(devConf);
                if (condition.logics != null)
                    ((IEditableItem)condition.logics).copyDeviceToEdit(devConf);
            }
            ((IEditableItem)locFunctionParam).copyDeviceToEdit(devConf);
        }

        bool IEditableItem.isSaved()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                // Returns true when closed, while isDifferent returns false, so a closed timer
                // reads as saved and unchanged.
                return true;
            }

            // Saved only when every present part reports saved; the first unsaved part ends the
            // scan.
            if (locFunctionParam != null && !((IEditableItem)locFunctionParam).isSaved())
                return false;

            foreach (TIMER_condition condition in locConditions)
            {
                if (condition.formatParam != null)
                {
                    if (!((IEditableItem)condition.formatParam).isSaved())
                        return false;
                }
                if (condition.delayParam != null)
                {
                    if (!((IEditableItem)condition.delayParam).isSaved())
                        return false;
                }
                if (condition.logics != null)
                {
                    if (!((IEditableItem)condition.logics).isSaved())
                        return false;
                }
            }

            return true;
        }

        bool IEditableItem.isDifferent()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }

            // True as soon as any part differs, checked in order: the function parameter, then
            // each condition's format, delay and logics.
            if (locFunctionParam != null && ((IEditableItem)locFunctionParam).isDifferent())
                return true;

            foreach (TIMER_condition condition in locConditions)
            {
                if (condition.formatParam != null)
                {
                    if (((IEditableItem)condition.formatParam).isDifferent())
                        return true;
                }
                if (condition.delayParam != null)
                {
                    if (((IEditableItem)condition.delayParam).isDifferent())
                        return true;
                }
                if (condition.logics != null)
                {
                    if (((IEditableItem)condition.logics).isDifferent())
                        return true;
                }
            }

            return false;
        }

        void IEditableItem.setEnabled(bool value, bool setDefault, DeviceConfiguration devConf)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            // When disabling, the function parameter is first set to its minimum with no
            // configuration, then setEnabled is forwarded to it with the caller's flags. Enabling
            // skips the minimum step and only forwards.
            locEnabled = value;
            if (!locEnabled)
            {
                ((IValue)locFunctionParam).setToMinimunValue(null);//min value is enough
            }
            ((IEditableItem)functionParam).setEnabled(value, setDefault, devConf);
        }

        bool IEditableItem.isEnabled()
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            return locEnabled;
        }

        bool IEditableItem.isVisible(bool connected)
        {
            if (locClosing)
            {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return false;
            }
            //always show enabled items
            if (locEnabled)
                return true;
            // Example: a disabled timer shows only when connected and some part differs from the
            // device values; a disabled timer while offline is always hidden.
            if (!connected)
                return false;
            return ((IEditableItem)this).isDifferent();
        }
        #endregion

        //constant data
        private const string ERR_OBJECT_CLOSED = "'Timer' object already closed";
    }
}
