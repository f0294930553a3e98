/*
 * Builds one output item from a comma-separated board file entry and keeps it in step with the
 * parameters that entry names. fromBrdFile is the only way to create an instance. It checks the
 * key and fields, looks up the reverse, function and mapping parameters by code name in
 * Parameters, then loads the localized description and the menus. It also subscribes
 * funParameterModified so that the function parameter's edit value picks the current software
 * function. Value, copy and comparison operations go to the mapping parameters, one bit of the
 * reverse parameter, the and/or logics (only when the current software function selects them) and
 * the function parameter. After close most members log ERR_OBJECT_CLOSED and return an empty
 * string, zero, null or false.
 */
using System;
using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Utility;
using System.Collections.Generic;


namespace BoardPrg4.Biz{

/// <summary>
/// The private constructor means instances come only from fromBrdFile, which returns null rather
/// than a half-filled object when an entry is rejected.
/// </summary>
public class DO : Ilocalized, IValue, IEditableItem, IIOItem, IResource{
   /// <summary>
   /// Set once by close and tested at the start of most members, so calls on a closed object log an
   /// error instead of touching the nulled fields.
   /// </summary>
   private bool locClosing;
   private string locCodeName;
   private string locAlias;
   private string locLocalizedDescription;
   private string locResourceDescription;
   private string locResourceShortDescription;
   /// <summary>
   /// Parsed from the third underscore-separated part of a DO_DITEL_ key; it stays 0 for
   /// DO_CONTROLLER_ keys.
   /// </summary>
   private int locDitelIndex;
   /// <summary>
   /// First comma field of the entry; numericCode combines it with 0x800.
   /// </summary>
   private int locInternalIndex;
   /// <summary>
   /// Optional bits parameter; this item reads and writes only the bit at locReverseBitIndex,
   /// leaving the other bits as they are.
   /// </summary>
   private BitsParameter locReverseParam;
   private int locReverseBitIndex;
   /// <summary>
   /// Required by fromBrdFile; its edit value selects locCurSoftwareFunction, and its protection
   /// level is the item's.
   /// </summary>
   private GenericNumericParameter locFunctionParam;
   private List<GenericNumericParameter> locMappingParams;
   private AndOrLogics locLogics;
   private DO_SoftwareFunctions locSoftwareFunctions;
   /// <summary>
   /// The entry of locSoftwareFunctions whose localizedDescription equals the function parameter's
   /// edit value, or null when none matches; it decides whether locLogics takes part in value
   /// operations.
   /// </summary>
   private DO_SoftwareFunction locCurSoftwareFunction;
   private Res_Menu locResourceMenu;
   private IO_Menu locMenu;
   /// <summary>
   /// Starts true and is changed only by IEditableItem.setEnabled; it drives both isEnabled methods
   /// and isVisible.
   /// </summary>
   private bool locEnabled;
   private const string ERR_OBJECT_CLOSED = "'DO' object already closed";

////////////////////////////////////////////////////////////////////////////////////////

   private DO(){
      locClosing = false;
      locCodeName = "";
      locAlias = "";
      locLocalizedDescription = "";
      locResourceDescription = "";
      locResourceShortDescription = "";
      locDitelIndex = 0;
      locInternalIndex = 0;
      locReverseParam = null;
      locReverseBitIndex = 0;
      locFunctionParam = null;
      // The list and the logics object exist before parsing so fromBrdFile can add mapping
      // parameters directly to the new instance.
      locMappingParams = new List <GenericNumericParameter> ();
      locLogics = new AndOrLogics ();
      locSoftwareFunctions = null;
      locCurSoftwareFunction = null;
      locResourceMenu = null;
      locMenu = null;
      locEnabled = true;
   }

////////////////////////////////////////////////////////////////////////////////////////

   public void close (){
      // A second close only logs, so closing twice does not run the menu and logics close calls
      // again.
      if (locClosing){
         Logger.LogError (ERR_OBJECT_CLOSED);
         return;
      }
      locClosing = true;
      locCodeName = null;
      locAlias = null;
      locLocalizedDescription = null;
      locResourceDescription = null;
      locResourceShortDescription = null;

      // Each menu is closed before its reference is dropped, because the item owns both menus
      // created in fromBrdFile.
      locResourceMenu.close ();
      locResourceMenu = null;
      locMenu.close ();
      locMenu = null;
      locReverseParam = null;
      // Unsubscribing stops later changes of the function parameter from calling
      // funParameterModified on this closed object.
      locFunctionParam.onModified -= funParameterModified;
      locFunctionParam = null;
      // Clearing drops the references only; the mapping parameters were looked up from the
      // Parameters collection and are not closed here.
      locMappingParams.Clear ();
      locMappingParams = null;
      locLogics.close ();
      locLogics = null;
      // The software function list is only dereferenced, not closed, since it is passed in by the
      // caller of fromBrdFile.
      locSoftwareFunctions = null;
      locCurSoftwareFunction = null;
   }

////////////////////////////////////////////////////////////////////////////////////////

   public string codeName{
      get{
       // After close every getter returns a neutral value and logs, rather than handing out the
       // nulled field.
       if (locClosing) {
            Logger.LogError (ERR_OBJECT_CLOSED);
            return "";
         }
         return locCodeName;
      }
   }

////////////////////////////////////////////////////////////////////////////////////////

   public string alias{
      get{
         if (locClosing){
            Logger.LogError (ERR_OBJECT_CLOSED);
            return "";
         }
         return locAlias;
      }
   }

////////////////////////////////////////////////////////////////////////////////////////

   public string localizedDescription{
      get{
         if (locClosing){
            Logger.LogError (ERR_OBJECT_CLOSED);
            return "";
         }
         return locLocalizedDescription;
      }
   }

////////////////////////////////////////////////////////////////////////////////////////

   public int ditelIndex{
      get{
         if (locClosing){
            Logger.LogError (ERR_OBJECT_CLOSED);
            return 0;
         }
         return locDitelIndex;
      }
   }

////////////////////////////////////////////////////////////////////////////////////////
   public int internalIndex{
      get{
         if (locClosing){
            Logger.LogError (ERR_OBJECT_CLOSED);
            return 0;
         }
         return locInternalIndex;
      }
   }

////////////////////////////////////////////////////////////////////////////////////////

   public BitsParameter reverseParam{
      get{
         if (locClosing){
            Logger.LogError (ERR_OBJECT_CLOSED);
            return null;
         }
         return locReverseParam;
      }
   }

////////////////////////////////////////////////////////////////////////////////////////

   public int reverseBitIndex{
      get{
         if (locClosing){
            Logger.LogError (ERR_OBJECT_CLOSED);
            return 0;
         }
         return locReverseBitIndex;
      }
   }

////////////////////////////////////////////////////////////////////////////////////////

   public GenericNumericParameter functionParam{
      get{
         if (locClosing){
            Logger.LogError (ERR_OBJECT_CLOSED);
            return null;
         }
         return locFunctionParam;
      }
   }

////////////////////////////////////////////////////////////////////////////////////////

   public List <GenericNumericParameter> mappingParams{
      // Returns the live list, so changes a caller makes to it change what this item edits and
      // shows.
      get{
         if (locClosing){
            Logger.LogError (ERR_OBJECT_CLOSED);
            return null;
         }
         return locMappingParams;
      }
   }

////////////////////////////////////////////////////////////////////////////////////////

   public AndOrLogics logics{
      get{
         if (locClosing){
            Logger.LogError (ERR_OBJECT_CLOSED);
            return null;
         }
         return locLogics;
      }
   }

////////////////////////////////////////////////////////////////////////////////////////

   public DO_SoftwareFunction curSoftwareFunction{
      // The value follows funParameterModified and is null when the function parameter's edit
      // value matches no software function.
      get{
         if (locClosing){
            Logger.LogError (ERR_OBJECT_CLOSED);
            return null;
         }
         return locCurSoftwareFunction;
      }
   }

////////////////////////////////////////////////////////////////////////////////////////

   public static DO fromBrdFile (string key, BrdFileManager brdFileManager, DO_SoftwareFunctions softwareFunctions, Parameters parameters, ErrorUtil errorMessages, Languages languages){
      // Missing inputs are only logged. Format errors add wrongDataMsg to errorMessages when it is
      // not null, while unknown reverse or function parameter names return null without adding a
      // message.
      if (brdFileManager == null){
	     Logger.LogError ("brdFileManager is null");
         return null;
      }
	  if (parameters == null){
	     Logger.LogError ("parameters is null");
         return null;
      }
      if (key == null){
         Logger.LogError ("Key is null");
         return null;
      }
      // Reads the entry with this key from the "DO" section; a missing entry returns null, leaving
      // any reporting to getEntry.
      BrdFileEntry curEntry = brdFileManager.getEntry ("DO",key,true,errorMessages,languages);
      if (curEntry == null){
         return null;
      }
      string value = curEntry.value;
      string wrongDataMsg = "";
      try{
         // The message is built once with %1 as the key, %2 as "DO" and %3 as the raw value; if
         // formatting throws, the message stays empty.
         wrongDataMsg = brdFileManager.formatError (languages,curEntry.row,"WrongKeyValue").Replace ("%1",curEntry.key).Replace ("%2","DO").Replace ("%3",StringUtil.notNull (value));
      }
      catch (Exception){}
      if (value == null){
         if (errorMessages != null){
            errorMessages.Add (wrongDataMsg);
         }
         return null;
      }
      // Field layout: 0 internal index, 1 reverse parameter name (may be blank), 2 reverse bit
      // index, 3 function parameter name, 4 mapping count N, then N mapping names; the alias is
      // read at index 5 + N + 3.
      string[] values = value.Split (new char[] {','});
      // Fields 0 to 4 are read without further length checks, so fewer than five rejects the
      // entry.
      if (values.Length < 5){
         if (errorMessages != null){
            errorMessages.Add (wrongDataMsg);
         }
         return null;
      }
      DO ret = new DO ();
      ret.locCodeName = key;
      ret.locSoftwareFunctions = softwareFunctions;
      // A DO_DITEL_ key must split into exactly four parts on '_'. For example "DO_DITEL_2_5"
      // gives DO, DITEL, 2, 5 and a ditel index of 2. DO_CONTROLLER_ keys skip this step and any
      // other prefix is rejected.
      if (key.StartsWith ("DO_DITEL_")){
         string[] codeNameValues = key.Split (new char[] {'_'});
         if (codeNameValues.Length != 4){
            if (errorMessages != null){
               errorMessages.Add (wrongDataMsg);
            }
            return null;
         }
         int curValue = 0;
         if (NumberUtil.TryParse (codeNameValues [2],out curValue)==false){
            if (errorMessages != null){
               errorMessages.Add (wrongDataMsg);
            }
            return null;
         }
         ret.locDitelIndex = curValue;
      }
      else if (key.StartsWith ("DO_CONTROLLER_")){
      }
      else{
         if (errorMessages != null){
            errorMessages.Add (wrongDataMsg);
         }
         return null;
      }
      int k = 0;
      // The parse writes straight into the new object's field; k then points at field 1.
      if (NumberUtil.TryParse (values [k++],out ret.locInternalIndex)==false){
         if (errorMessages != null){
            errorMessages.Add (wrongDataMsg);
         }
         return null;
      }

      string curCodeName;
      curCodeName = values [k++].Trim ();
      // A blank name means the item has no reverse bit, while a non-blank name that the lookup
      // does not find rejects the whole entry.
      if (curCodeName.Equals ("") == false){
         ret.locReverseParam = (BitsParameter) parameters [curCodeName];
         if (ret.locReverseParam == null){
            return null;
         }
      }
      string curValueString;
      curValueString = values [k++];
      // The bit index field is parsed only when a reverse parameter exists; otherwise it is
      // ignored and locReverseBitIndex stays 0.
      if (ret.locReverseParam != null && NumberUtil.TryParse (curValueString,out ret.locReverseBitIndex) == false){
         if (errorMessages != null){
            errorMessages.Add (wrongDataMsg);
         }
         return null;
      }
      curCodeName = values [k++].Trim ();
      if (curCodeName.Equals ("") == false){
         ret.locFunctionParam = (GenericNumericParameter) parameters [curCodeName];
      }
      // The function parameter is mandatory, so a blank or unknown name rejects the entry.
      if (ret.locFunctionParam == null){
         return null;
      }
      // After this parse k is 5, the index of the first mapping name.
      int mappingParametersCount = 0;
      if (NumberUtil.TryParse (values [k++],out mappingParametersCount) == false){
         if (errorMessages != null){
            errorMessages.Add (wrongDataMsg);
         }
         return null;
      }
      if (mappingParametersCount > 0){
         // All N names must be present. For example, N = 2 needs at least 7 fields, and a count of
         // zero or less adds no mapping parameters.
         if (values.Length < k + mappingParametersCount){
            if (errorMessages != null){
               errorMessages.Add (wrongDataMsg);
            }
            return null;
         }
         for (int i = 0; i < mappingParametersCount; i++){
            curCodeName = values [k++].Trim ();
            // A blank or unknown mapping name rejects the whole entry rather than skipping that
            // one name.
            if (curCodeName.Equals ("")){
               if (errorMessages != null){
                  errorMessages.Add (wrongDataMsg);
               }
               return null;
            }
            GenericNumericParameter curParm = (GenericNumericParameter) parameters [curCodeName];
            if (curParm == null){
               if (errorMessages != null){
                  errorMessages.Add (wrongDataMsg);
               }
               return null;
            }
            ret.locMappingParams.Add (curParm);
         }
      }
      // The subscription is made only after every lookup has succeeded, so a rejected entry leaves
      // no handler attached to a parameter.
      ret.locFunctionParam.onModified += ret.funParameterModified;
      // For N = 2 this gives k = 10, so the alias is field 10 and fields 7 to 9 are not read here;
      // without that field the alias stays empty.
      k = 5 + mappingParametersCount + 3;
      if (values.Length > k){
         ret.locAlias = values [k++].Trim ();
      }
      (ret as Ilocalized).onLanguageChange (brdFileManager,languages,errorMessages);
      ret.locMenu = new IO_Menu (ret.codeName,brdFileManager,errorMessages,languages);
      ret.locResourceMenu = new Res_Menu (ret.codeName,brdFileManager,errorMessages,languages);
      // Sets the current software function from the edit value the function parameter already
      // holds, without waiting for a modification event.
      ret.funParameterModified (ret.locFunctionParam,null);
      return ret;
   }

////////////////////////////////////////////////////////////////////////////////////////

   public IO_Menu updateMenu (CustomCharSets charSets, bool connected){
      // Each call rebuilds the menu from the current state, in order: function parameter, visible
      // mapping parameters, reverse bit, logics, then description.
      if (locClosing){
         Logger.LogError (ERR_OBJECT_CLOSED);
         return null;
      }
      locMenu.reinit ();
      locMenu.underlyingItem = this;
      if ((locFunctionParam as IEditableItem).isVisible (connected)){
         locMenu.parameters.Add (locFunctionParam);
      }
      foreach (GenericNumericParameter curParam in locMappingParams){
         if ((curParam as IEditableItem).isVisible (connected)){
            locMenu.parameters.Add (curParam);
         }
      }
      // The reverse bit is offered when its parameter is visible, or when connected and the bit
      // differs between the edit and device values. For example, if bit 2 is 1 in edit and 0 on
      // the device, the bit is still shown so the pending change is not hidden.
      if (locReverseParam != null){
         bool visible = (locReverseParam as IEditableItem ).isVisible (connected);
         if (visible == false){
            if (connected){
               if (locReverseParam.getBit (locReverseBitIndex,locReverseParam.editValue) != locReverseParam.getBit (locReverseBitIndex,locReverseParam.deviceValue)){
                  visible = true;
               }
            }
         }
         if (visible){
            locMenu.reverseParameter = locReverseParam;
            locMenu.reverseBitIndex = locReverseBitIndex;
         }
      }
      // Logics are listed only when the current software function selects and/or logics and the
      // logics object is visible.
      if (locCurSoftwareFunction != null && locCurSoftwareFunction.selectsAndOrLogics && (locLogics as IEditableItem).isVisible (connected)){
         locMenu.listOfLogics.Add (locLogics);
      }
      // The description is rebuilt here because the function parameter's edit value, which forms
      // its tail, may have changed since the last build.
      createResourceDescription ();
      locMenu.localizedDescription = (this as IResource).description ();
      return locMenu;
   }

////////////////////////////////////////////////////////////////////////////////////////

   public Res_Menu updateResourceMenu (){
      // Unlike updateMenu, this rebuilds no description and reuses the one computed most recently.
      locResourceMenu.underlyingItem = this;
      locResourceMenu.localizedDescription = (this as IResource).description ();
      return locResourceMenu;
   }

////////////////////////////////////////////////////////////////////////////////////////

   private void funParameterModified (object sender,ParameterModifiedEventArgs e){
      // Runs on each modification of the function parameter. It clears the current function, then
      // takes the first software function whose localizedDescription equals the edit value under
      // String.Compare.
      if (locClosing){
         Logger.LogError (ERR_OBJECT_CLOSED);
         return;
      }
      locCurSoftwareFunction = null;
      if (locSoftwareFunctions != null){
         string value = locFunctionParam.editValue;
         // A null or empty edit value, or no software function list, leaves the current function
         // null.
         if (value != null && value.Equals ("") == false){
            foreach (DO_SoftwareFunction curFun in locSoftwareFunctions){
               // With duplicate descriptions the first matching entry wins because the loop
               // returns on the first match.
               if (String.Compare (curFun.localizedDescription,value) == 0){
                  locCurSoftwareFunction = curFun;
                  return;
               }
            }
         }
      }

   }

////////////////////////////////////////////////////////////////////////////////////////

   public override string ToString (){
      if (locClosing){
         Logger.LogError (ERR_OBJECT_CLOSED);
         return "";
      }
      return locCodeName;
   }

////////////////////////////////////////////////////////////////////////////////////////

void Ilocalized.onLanguageChange (BrdFileManager brdFileManager,Languages languages,ErrorUtil errorMessages){
   // On a language change this reloads the localized description for the code name and rebuilds
   // the resource descriptions and parameter extensions from it.
   if (locClosing){
      Logger.LogError (ERR_OBJECT_CLOSED);
      return;
   }
   if (brdFileManager == null){
      Logger.LogError ("No brdFileManager");
      return;
   }
   if (languages == null){
      Logger.LogError ("No brdFileManager");
      return;
   }
   locLocalizedDescription = brdFileManager.getMessage (languages,locCodeName,false,errorMessages);

   createResourceDescription ();
   return;
}

////////////////////////////////////////////////////////////////////////////////////////

void IValue.setToDefaultValue (DeviceConfiguration devConf){
   // Order matters. The logics step is decided by the software function current before the
   // function parameter is reset, because that parameter is handled last.
   if (locClosing){
      Logger.LogError (ERR_OBJECT_CLOSED);
      return;
   }
   foreach (GenericNumericParameter curParam in locMappingParams){
      (curParam as IValue).setToDefaultValue (devConf);
   }
   if (locReverseParam != null){
      string value = locReverseParam.editValue;
      // Default clears only the reverse bit; the other bits of the edit value are kept because the
      // current value is changed in place.
      locReverseParam.resBit (locReverseBitIndex,ref value);
      locReverseParam.setEditValue (value,devConf.charSets);
   }
   if (locCurSoftwareFunction != null && locCurSoftwareFunction.selectsAndOrLogics){
      (locLogics as IValue).setToDefaultValue (devConf);
   }
   (locFunctionParam as IValue).setToDefaultValue (devConf);
}

////////////////////////////////////////////////////////////////////////////////////////

void IValue.setToMinimunValue (DeviceConfiguration devConf){
   if (locClosing){
      Logger.LogError (ERR_OBJECT_CLOSED);
      return;
   }
   foreach (GenericNumericParameter curParam in locMappingParams){
      (curParam as IValue).setToMinimunValue (devConf);
   }
   if (locReverseParam != null){
      string value = locReverseParam.editValue;
      // Minimum also clears the reverse bit, the same as default.
      locReverseParam.resBit (locReverseBitIndex,ref value);
      locReverseParam.setEditValue (value,devConf.charSets);
   }
   if (locCurSoftwareFunction != null && locCurSoftwareFunction.selectsAndOrLogics){
      (locLogics as IValue).setToMinimunValue (devConf);
   }
   (locFunctionParam as IValue).setToMinimunValue (devConf);
}

////////////////////////////////////////////////////////////////////////////////////////

void IValue.setToMaximumValue (DeviceConfiguration devConf){
   if (locClosing){
      Logger.LogError (ERR_OBJECT_CLOSED);
      return;
   }
   foreach (GenericNumericParameter curParam in locMappingParams){
      (curParam as IValue).setToMaximumValue (devConf);
   }  
   if (locReverseParam != null){
      string value = locReverseParam.editValue;
      // Maximum sets the reverse bit instead of clearing it.
      locReverseParam.setBit (locReverseBitIndex,ref value);
      locReverseParam.setEditValue (value,devConf.charSets);
   }
   if (locCurSoftwareFunction != null && locCurSoftwareFunction.selectsAndOrLogics){
      (locLogics as IValue).setToMaximumValue (devConf);
   }
   (locFunctionParam as IValue).setToMaximumValue (devConf);
}

////////////////////////////////////////////////////////////////////////////////////////

void IValue.setToRandomValue (DeviceConfiguration devConf){
   if (locClosing){
      Logger.LogError (ERR_OBJECT_CLOSED);
      return;
   }
   foreach (GenericNumericParameter curParam in locMappingParams){
      (curParam as IValue).setToRandomValue (devConf);
   }
   if (locReverseParam != null){
      string value = locReverseParam.editValue;
      // The random number from 0 to 1 is rounded to 0 decimals; a result of 0 clears the bit and
      // anything else sets it.
      if (Math.Round (NumberUtil.random (0,1),0) == 0){
         locReverseParam.resBit (locReverseBitIndex,ref value);
      }
      else{
         locReverseParam.setBit (locReverseBitIndex,ref value);
      }
      locReverseParam.setEditValue (value,devConf.charSets);
   }
   if (locCurSoftwareFunction != null && locCurSoftwareFunction.selectsAndOrLogics){
      (locLogics as IValue).setToRandomValue (devConf);
   }
   (locFunctionParam as IValue).setToRandomValue (devConf);
}

////////////////////////////////////////////////////////////////////////////////////////

bool IValue.isDefault (DeviceConfiguration devConf){
   if (locClosing){
      Logger.LogError (ERR_OBJECT_CLOSED);
      return false;
   }
   // Default means the function and mapping parameters report default, the reverse bit is clear in
   // the edit value, and the logics are default when the current function selects them.
   if (locFunctionParam != null && (locFunctionParam as IValue).isDefault (devConf) == false){
      return false;
   }
   foreach (GenericNumericParameter curParam in locMappingParams){
      if ( (curParam as IValue).isDefault (devConf) == false){
         return false;
      }
   }
   if (locReverseParam != null && locReverseParam.getBit (locReverseBitIndex,locReverseParam.editValue) == true){
      return false;
   }
   if (locCurSoftwareFunction != null && locCurSoftwareFunction.selectsAndOrLogics && (locLogics as IValue).isDefault (devConf) == false){
      return false;
   }
   return true;
}

////////////////////////////////////////////////////////////////////////////////////////

bool IIOItem.isFunAtDisabledValue (){
   if (locClosing){
      Logger.LogError (ERR_OBJECT_CLOSED);
      return false;
   }    
   // True only when the current function is the very same object as the first list entry;
   // setEnabled(false) writes that entry's description into the function parameter, which leads to
   // this state.
   return locCurSoftwareFunction != null && locSoftwareFunctions != null && locSoftwareFunctions.Count > 0 && object.ReferenceEquals (locCurSoftwareFunction,locSoftwareFunctions [0]);
}

////////////////////////////////////////////////////////////////////////////////////////

bool IIOItem.isDifferent(){
   // Unlike the other members, there is no closed check here; it relies on the one in
   // IEditableItem.isDifferent.
   return (this as IEditableItem).isDifferent ();
}

////////////////////////////////////////////////////////////////////////////////////////

ProtectionLevel IIOItem.getProtectionLevel(){
   // Only the function parameter's protection level counts; mapping and reverse parameters are not
   // consulted.
   return locFunctionParam.protectionLevel;
}

////////////////////////////////////////////////////////////////////////////////////////

void IIOItem.setToDefaultValue (DeviceConfiguration devConf){
   // Delegates to IValue.setToDefaultValue after its own closed check.
   if (locClosing){
      Logger.LogError (ERR_OBJECT_CLOSED);
      return;
   }
   (this as IValue).setToDefaultValue (devConf);
}

////////////////////////////////////////////////////////////////////////////////////////

void IIOItem.copyDeviceToEdit (DeviceConfiguration devConf){
   // Delegates to IEditableItem.copyDeviceToEdit after its own closed check.
   if (locClosing){
      Logger.LogError (ERR_OBJECT_CLOSED);
      return;
   }
   (this as IEditableItem).copyDeviceToEdit (devConf);
}

////////////////////////////////////////////////////////////////////////////////////////

void IEditableItem.copyEditToSaved (DeviceConfiguration devConf){
   // The reverse bit is copied from the edit value into the saved value, leaving the other saved
   // bits unchanged, and the function parameter is copied last.
   if (locClosing){
      Logger.LogError (ERR_OBJECT_CLOSED);
      return;
   }
   foreach (GenericNumericParameter curParam in locMappingParams){
      (curParam as IEditableItem).copyEditToSaved (devConf);
   }
   if (locReverseParam != null){
      string value = locReverseParam.savedValue;
      if (locReverseParam.getBit (locReverseBitIndex,locReverseParam.editValue) ==  false){
         locReverseParam.resBit (locReverseBitIndex,ref value);
      }
      else{
         locReverseParam.setBit (locReverseBitIndex,ref value);
      }
      locReverseParam.setSavedValue (value,devConf.charSets);
   }
   if (locCurSoftwareFunction != null && locCurSoftwareFunction.selectsAndOrLogics){
      (locLogics as IEditableItem).copyEditToSaved (devConf);
   }
   (locFunctionParam as IEditableItem).copyEditToSaved (devConf);
}

////////////////////////////////////////////////////////////////////////////////////////

void IEditableItem.copyDeviceToEdit (DeviceConfiguration devConf){
   // The reverse bit is copied from the device value into the edit value, keeping the other edit
   // bits. The logics step uses the software function current before the function parameter is
   // copied.
   if (locClosing){
      Logger.LogError (ERR_OBJECT_CLOSED);
      return;
   }
   foreach (GenericNumericParameter curParam in locMappingParams){
      (curParam as IEditableItem).copyDeviceToEdit (devConf);
   }
   if (locReverseParam != null){
      string value = locReverseParam.editValue;
      if (locReverseParam.getBit (locReverseBitIndex,locReverseParam.deviceValue) == false){
         locReverseParam.resBit (locReverseBitIndex,ref value);
      }
      else{
         locReverseParam.setBit (locReverseBitIndex,ref value);
      }
      locReverseParam.setEditValue (value,devConf.charSets);
   }
   if (locCurSoftwareFunction != null && locCurSoftwareFunction.selectsAndOrLogics){
      (locLogics as IEditableItem).copyDeviceToEdit (devConf);
   }
   (locFunctionParam as IEditableItem).copyDeviceToEdit (devConf);
}

////////////////////////////////////////////////////////////////////////////////////////

bool IEditableItem.isSaved (){
   // A closed object reports itself as saved, unlike the other checks, which return false.
   if (locClosing){
      Logger.LogError (ERR_OBJECT_CLOSED);
      return true;
   }
   if (locFunctionParam != null && (locFunctionParam as IEditableItem).isSaved () == false){
      return false;
   }
   foreach (GenericNumericParameter curParam in locMappingParams){
      if ((curParam as IEditableItem).isSaved () == false){
         return false;
      }
   }
   // Only the one reverse bit is compared between edit and saved values, so changes to other bits
   // of that parameter do not count here.
   if (locReverseParam != null && locReverseParam.getBit (locReverseBitIndex,locReverseParam.editValue) != locReverseParam.getBit (locReverseBitIndex,locReverseParam.savedValue)){
      return false;
   }
   if (locCurSoftwareFunction != null && locCurSoftwareFunction.selectsAndOrLogics && (locLogics as IEditableItem).isSaved () == false){
      return false;
   }
   return true;
}

////////////////////////////////////////////////////////////////////////////////////////

bool IEditableItem.isDifferent (){
   // Compares edit values with device values in the same order as isSaved, returning true at the
   // first difference.
   if (locClosing){
      Logger.LogError (ERR_OBJECT_CLOSED);
      return false;
   }
   if (locFunctionParam != null && (locFunctionParam as IEditableItem).isDifferent ()){
      return true;
   }
   foreach (GenericNumericParameter curParam in locMappingParams){
      if ((curParam as IEditableItem).isDifferent ()){
         return true;
      }
   }
   if (locReverseParam != null && locReverseParam.getBit (locReverseBitIndex,locReverseParam.editValue) != locReverseParam.getBit (locReverseBitIndex,locReverseParam.deviceValue)){
      return true;
   }
   if (locCurSoftwareFunction != null && locCurSoftwareFunction.selectsAndOrLogics && (locLogics as IEditableItem).isDifferent ()){
      return true;
   }
   return false;
}

////////////////////////////////////////////////////////////////////////////////////////

void IEditableItem.setEnabled (bool value,bool setDefault,DeviceConfiguration devConf){
   // Disabling, when a software function list exists, writes the first entry's description into
   // the function parameter with no char sets. Enabling leaves the value alone, and only the
   // function parameter receives the enabled state.
   if (locClosing){
      Logger.LogError (ERR_OBJECT_CLOSED);
      return;
   }
   locEnabled = value;
   if (locEnabled == false && locSoftwareFunctions != null && locSoftwareFunctions.Count > 0){
      locFunctionParam.setEditValue (locSoftwareFunctions [0].localizedDescription,null);
   }
   (locFunctionParam as IEditableItem).setEnabled (value,setDefault,devConf);
}

////////////////////////////////////////////////////////////////////////////////////////

bool IEditableItem.isEnabled (){
   if (locClosing){
      Logger.LogError (ERR_OBJECT_CLOSED);
      return false;
   }
   return locEnabled;
}

////////////////////////////////////////////////////////////////////////////////////////

bool IEditableItem.isVisible (bool connected){
   if (locClosing){
      Logger.LogError (ERR_OBJECT_CLOSED);
      return false;
   }
   // An enabled item is always visible; a disabled one is visible only when connected and its edit
   // values differ from the device.
   if (locEnabled){
      return true;
   }
   if (connected == false){
      return false;
   }
   return (this as IEditableItem).isDifferent ();
}

////////////////////////////////////////////////////////////////////////////////////////

private void createResourceDescription (){
   // Example: code name "DO_DITEL_2_5", localized "Alarm" and function edit value "3-Heater". The
   // long form is "DO_DITEL_2_5 Alarm" padded to 28 characters, then "Heater"; the short form is
   // "DO_DITEL_2_5 Alarm - Heater".
   if (locClosing){
      Logger.LogError (ERR_OBJECT_CLOSED);
      return;
   }
   string shortDescriptionWithCodeName = locLocalizedDescription.Trim ();
   string curDescription = shortDescriptionWithCodeName;
   if (curDescription.Equals ("")){
         curDescription = locCodeName;
   }
   else{
       curDescription = locCodeName + " " + curDescription;
   }
   string saveShortDescription = curDescription;
   // Cutting to 27 then padding to 28 keeps the function text at index 28 with at least one space
   // before it, however long the name is.
   if (curDescription.Length > 27){
      curDescription = curDescription.Substring (0,27);
   }
   if (locFunctionParam != null){
      string curFunctionDescription = locFunctionParam.editValue;
      // Only the text after the first '-' is kept, so "3-Heater-2" gives "Heater-2"; a value
      // without '-' is used whole.
      int k = curFunctionDescription.IndexOf ("-");
      if (k >= 0){
         curFunctionDescription = curFunctionDescription.Substring (k+1);
      }
      curDescription = curDescription.PadRight (28);
      curDescription +=  curFunctionDescription;
      saveShortDescription += " - ";
      saveShortDescription += curFunctionDescription;
   }
   locResourceDescription = curDescription;
   locResourceShortDescription = saveShortDescription;
   if (locFunctionParam != null){
      // The function and mapping parameters receive the trimmed localized description alone,
      // without the code name or function text.
      locFunctionParam.setExtension (shortDescriptionWithCodeName);
   }
   foreach (GenericNumericParameter curParam in locMappingParams){
      curParam.setExtension (shortDescriptionWithCodeName);
   }
}

////////////////////////////////////////////////////////////////////////////////////////

string IResource.description(){
   if (locClosing){
      Logger.LogError (ERR_OBJECT_CLOSED);
      return "";
   }
   // Returns the text from the last createResourceDescription run, which updateMenu and
   // onLanguageChange refresh.
   return locResourceDescription;
}

////////////////////////////////////////////////////////////////////////////////////////

string IResource.shortDescription(){
   if (locClosing){
      Logger.LogError (ERR_OBJECT_CLOSED);
      return "";
   }
   return locResourceShortDescription;
}

////////////////////////////////////////////////////////////////////////////////////////

bool IResource.isEnabled(){
   if (locClosing){
      Logger.LogError (ERR_OBJECT_CLOSED);
      return false;
   }
   return locEnabled;
}

////////////////////////////////////////////////////////////////////////////////////////

string IResource.codeName(){
   if (locClosing){
      Logger.LogError (ERR_OBJECT_CLOSED);
      return "";
   }
   return locCodeName;
}

////////////////////////////////////////////////////////////////////////////////////////

int IResource.numericCode(){
   if (locClosing){
      Logger.LogError (ERR_OBJECT_CLOSED);
      return 0;
   }
    // The internal index is combined with 0x800 by bitwise OR, so an index of 5 gives 0x805.
    return 0x800 | internalIndex;
}

////////////////////////////////////////////////////////////////////////////////////////

} //public class DO
} // namespace BoardPrg4.Biz
