/*
 * A menu node that wraps one I/O item together with optional attachments: a reversing parameter
 * with a bit index, a list of AND/OR logic blocks, curves, a calendar and a log. Nearly every
 * accessor and override first checks locClosing; once the object is closed it logs
 * ERR_OBJECT_CLOSED and returns null, 0 or nothing. Several calls go straight to the underlying
 * item: resetting to defaults, copying from the device, the change check and the localized
 * description. Visibility is true if any attachment is visible, and otherwise the base class
 * decides. close releases every member only after base.close succeeds, so nothing may touch the
 * members afterwards.
 */
namespace BoardPrg4.Biz {
    using System;
    using System.Collections.Generic;
    using BoardPrg4.Biz.Utility;
    using BoardPrg4.GenericBiz;

    public class IO_Menu : AMenu {
        /// <summary>
        /// The edited I/O item; null until assigned, and while null the default, device-copy and
        /// description steps are skipped.
        /// </summary>
        IIOItem                locUnderlyingItem;
        /// <summary>
        /// The holder object lives from construction until close; the properties below replace only
        /// its contents, never the holder itself.
        /// </summary>
        BitParameter           locReverseParameter;
        /// <summary>
        /// Created empty by the constructor, emptied by reinit and set to null by close; there is
        /// no setter, so callers change it through the getter's live reference.
        /// </summary>
        List<AndOrLogics>      locListOfLogics;
        Biz.Curves             locCurves;
        Biz.Calendar           locCalendar;
        Log                    locLog;

        public IIOItem underlyingItem {
            get {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locUnderlyingItem;
            }
            set { 
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }
                locUnderlyingItem = value; 
            }
        }
        /// <summary>
        /// Reads and writes the parameter stored inside locReverseParameter, so setting null clears
        /// the parameter but keeps the holder.
        /// </summary>
        public BitsParameter reverseParameter {
            get {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return (locReverseParameter.param); 
            }
            set { 
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }
                locReverseParameter.param = value; 
            }
        }
        /// <summary>
        /// Bit position inside the reverse parameter; the closed-object value 0 matches what reinit
        /// resets it to.
        /// </summary>
        public int reverseBitIndex {
            get {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return 0;
                }
                return (locReverseParameter.bitIndex); 
            }
            set { 
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }
                locReverseParameter.bitIndex = value; 
            }
        }
        /// <summary>
        /// Returns the live list, not a copy, so additions by callers change this menu directly.
        /// </summary>
        public List<AndOrLogics> listOfLogics {
            get {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locListOfLogics; 
            }
        }
        public Biz.Curves curves {
            get { 
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locCurves; 
            }
            set {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }
                locCurves = value; 
            }
        }
        public Biz.Calendar calendar {
            get { 
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locCalendar; 
            }
            set {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }
                locCalendar = value; 
            }
        }
        public Biz.Log log {
            get { 
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return null;
                }
                return locLog; 
            }
            set {
                if(locClosing) {
                    Logger.LogError(ERR_OBJECT_CLOSED);
                    return;
                }
                locLog = value; 
            }
        }
        #region Constructors

        /// <summary>
        /// The key is trimmed, so " IO1 " becomes "IO1". Because the underlying item is still null
        /// when onLanguageChange runs here, no description is taken from it yet; that happens on a
        /// later language change once underlyingItem is set.
        /// </summary>
        public IO_Menu(string key, BrdFileManager brdFileManager, ErrorUtil errorMessages, Languages languages) {
            locCodeName        = key.Trim();
            locUnderlyingItem  = null;
            locReverseParameter= new BitParameter();
            locListOfLogics    = new List<AndOrLogics>();
            locCurves          = null;
            locCalendar        = null;
            locLog             = null;
            onLanguageChange(brdFileManager, languages, errorMessages);
        }
        /// <summary>
        /// Members are cleared only when base.close() returns true; otherwise this returns false
        /// and leaves them as they were. The parameter inside the holder is dropped before the
        /// holder itself.
        /// </summary>
        public override bool close() {
            if(!base.close()) {
                return false;
            }
            locUnderlyingItem   = null;
            locReverseParameter.param = null;
            locReverseParameter = null;
            locListOfLogics.Clear();
            locListOfLogics     = null;
            locCurves           = null;
            locCalendar         = null;
            locLog              = null;
            return true;
        }
		#endregion
        #region Methods

        /// <summary>
        /// Returns the menu to its just-constructed contents without closing it: the base parameter
        /// list and the logic list are emptied, and the reverse parameter and bit index are reset
        /// through their properties, so the holder object survives.
        /// </summary>
        public void reinit() {
            parameters.Clear();
            locUnderlyingItem   = null;
            reverseParameter    = null;
            reverseBitIndex     = 0;
            locListOfLogics.Clear();
            locCurves           = null;
            locCalendar         = null;
            locLog              = null;
        }
        /// <summary>
        /// Search order is base parameters, then the reverse parameter, then the calendar. The
        /// reverse parameter matches only when the base found nothing, and its codeName is compared
        /// case-insensitively, so "rev" matches "REV".
        /// </summary>
        public override void search(string toSearch, ref Parameter parameter) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            base.search(toSearch, ref parameter);
            if((parameter == null) && (reverseParameter != null) && (string.Compare(reverseParameter.codeName, toSearch, true) == 0)) {
                parameter = reverseParameter;
                return;
            }
            // The calendar is searched with whatever value parameter holds at this point.
            if(calendar != null) {
                calendar.search(toSearch, ref parameter);
                if(parameter != null) {
                    return;
                }
            }
        }


        /// <summary>
        /// Visibility goes through the IEditableItem casts, and the first visible logic block,
        /// curves, calendar or log decides true for the given connection state before the base
        /// check is reached.
        /// </summary>
        public override bool isVisible(bool connected) {
            if(locListOfLogics != null) {
                for(var i=0; i<locListOfLogics.Count; i++) {
                    if(((IEditableItem)locListOfLogics[i]).isVisible(connected)) {
                        return true;
                    }
                }
            }
            if((locCurves != null) && (((IEditableItem)locCurves).isVisible(connected))) {
                return true;
            }
            if((locCalendar != null) && (((IEditableItem)locCalendar).isVisible(connected))) {
                return true;
            }
            if((locLog != null) && (((IEditableItem)locLog).isVisible(connected))) {
                return true;
            }
            return base.isVisible(connected);
        }
        /// <summary>
        /// A change reported by the underlying item wins; otherwise the base class decides.
        /// </summary>
        public override bool isDifferent() {
            if((locUnderlyingItem != null) && (locUnderlyingItem.isDifferent())) {
                return true;
            }
            return base.isDifferent();
        }
        #endregion
        #region Ilocalized

        /// <summary>
        /// brdFileManager and languages must be non-null or only an error is logged and the base
        /// update is skipped; errorMessages is not checked here. The underlying item is cast to
        /// IResource, which throws InvalidCastException if it does not implement that interface.
        /// </summary>
        public override void onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if(brdFileManager == null) {
                Logger.LogError(string.Concat("No ", nameof(brdFileManager)));
                return;
            }
            if(languages == null) {
                Logger.LogError(string.Concat("No ", nameof(languages)));
                return;
            }
            if(locUnderlyingItem != null) {
                IResource iResItem;
                iResItem = (IResource)locUnderlyingItem;
                this.locLocalizedDescription = iResItem.description();
            }
            base.onLanguageChange(brdFileManager, languages, errorMessages);
        }
        #endregion
        #region IUiObject

        /// <summary>
        /// Passed to the underlying item; has no effect while no item is set.
        /// </summary>
        public override void setToDefaultValue(DeviceConfiguration devConf) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if(underlyingItem != null) {
                underlyingItem.setToDefaultValue(devConf);
            }
        }
        /// <summary>
        /// Passed to the underlying item; has no effect while no item is set.
        /// </summary>
        public override void copyDeviceToEdit(DeviceConfiguration devConf) {
            if(locClosing) {
                Logger.LogError(ERR_OBJECT_CLOSED);
                return;
            }
            if(underlyingItem != null) {
                underlyingItem.copyDeviceToEdit(devConf);
            }
        }
        #endregion

        /// <summary>
        /// Message logged by every closed-object guard in this class.
        /// </summary>
        const string ERR_OBJECT_CLOSED                  = "'IO_Menu' object already closed";
    }
}
