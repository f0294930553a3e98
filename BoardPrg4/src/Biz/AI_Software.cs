/*
 * Parses the entries of the AI_SW_FUNCTIONS board-file section into objects and holds groups of
 * threshold-related parameters. AI_SoftwareFunctions.fromBrdFile walks the section and hands each
 * entry's key to AI_SoftwareFunction.fromBrdFile, keeping only the items that parse. Each class
 * carries a closing flag: after close() its getters log an error and return an empty string, false
 * or null instead of the stored values. Localized descriptions are read through the Ilocalized
 * interface when an item is parsed, and again whenever onLanguageChange is called on the list,
 * which forwards the call to each item.
 */
using System;
using System.Collections.Generic;

using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Utility;



// ****************************************************************************
// ****************************************************************************
// **   AI_SoftwareFunction
// ****************************************************************************
// ****************************************************************************



namespace BoardPrg4.Biz {
public class AI_SoftwareFunction: Ilocalized {
   /// <summary>
   /// Set once by close(); the getters, ToString and onLanguageChange check it and return a default
   /// instead of reading fields that close() has nulled.
   /// </summary>
   private bool locClosing;
   private string locCodeName;
   private string locLocalizedDescription;
   private string locCategory;
   private string locMeasurementUnit;
   private bool locSelectsDigital;
   private bool locSupportsThresholds;
   private bool locSupportsCurve;
   private Parameter locDirectScaling1Param;
   private Parameter locDirectScaling2Param;

   private const string ERR_OBJECT_CLOSED = "'AI_SoftwareFunction' object already closed";

   /// <summary>
   /// Starts with empty strings, false flags and null scaling parameters; fromBrdFile overwrites
   /// these from the entry it parses.
   /// </summary>
   public AI_SoftwareFunction() {
      locClosing = false;

      locCodeName = "";
      locLocalizedDescription = "";
      locCategory = "";
      locMeasurementUnit = "";
      locSelectsDigital = false;
      locSupportsThresholds = false;
      locSupportsCurve = false;
      locDirectScaling1Param = null;
      locDirectScaling2Param = null;
   }



   /// <summary>
   /// A second call only logs and returns. The boolean fields keep their values, but the getters no
   /// longer return them once the flag is set.
   /// </summary>
   public void close() {
      if (locClosing) {
         Logger.LogError(ERR_OBJECT_CLOSED);
         return;
      }

      locClosing = true;

      locCodeName = null;
      locLocalizedDescription = null;
      locCategory = null;
      locMeasurementUnit = null;

      locDirectScaling1Param = null;
      locDirectScaling2Param = null;
   }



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



   public string category {
      get {
         if (locClosing) {
            Logger.LogError(ERR_OBJECT_CLOSED);
            return "";
         }

         return locCategory;
      }
   }



   public string measurementUnit {
      get {
         if (locClosing) {
            Logger.LogError(ERR_OBJECT_CLOSED);
            return "";
         }

         return locMeasurementUnit;
      }
   }



   public bool selectsDigital {
      get {
         if (locClosing) {
            Logger.LogError(ERR_OBJECT_CLOSED);
            return false;
         }

         return locSelectsDigital;
      }
   }



   public bool supportsThresholds {
      get {
         if (locClosing) {
            Logger.LogError(ERR_OBJECT_CLOSED);
            return false;
         }

         return locSupportsThresholds;
      }
   }



   public bool supportsCurve {
      get {
         if (locClosing) {
            Logger.LogError(ERR_OBJECT_CLOSED);
            return false;
         }

         return locSupportsCurve;
      }
   }



   /// <summary>
   /// Null when the parsed value had fewer than seven tokens; otherwise it holds a parameter found
   /// in the parameters collection.
   /// </summary>
   public Parameter directScaling1Param {
      get {
         if (locClosing) {
            Logger.LogError(ERR_OBJECT_CLOSED);
            return null;
         }

         return locDirectScaling1Param;
      }
   }



   public Parameter directScaling2Param {
      get {
         if (locClosing) {
            Logger.LogError(ERR_OBJECT_CLOSED);
            return null;
         }

         return locDirectScaling2Param;
      }
   }



   /// <summary>
   /// The value must hold at least five comma-separated tokens: category, measurement unit, then
   /// three flags parsed by NumberUtil.TryParse in the order selects digital, supports thresholds,
   /// supports curve. Tokens six and seven name two scaling parameters. With six tokens, the sixth
   /// is ignored, because the scaling block needs at least seven.
   /// </summary>
   public static AI_SoftwareFunction fromBrdFile(string key, BrdFileManager brdFileManager,
         Parameters parameters, ErrorUtil errorMessages, Languages languages) {
      if (brdFileManager == null) {
         Logger.LogError("brdFileManager is null");
         return null;
      }
      if (key == null) {
         Logger.LogError("Key is null");
         return null;
      }

      // A null entry returns null without adding this method's message, so any report for a
      // missing key comes from getEntry itself.
      BrdFileEntry entry = brdFileManager.getEntry("AI_SW_FUNCTIONS", key, true, errorMessages, languages);
      if (entry == null) {
         return null;
      }
      string value = entry.value;
      // The message is built once, with row, key, section name and raw value substituted for %1 to
      // %3, so every later failure adds the same text. If formatting throws, errMsg keeps its
      // initial value and is still added.
      string errMsg = "";
      try {
         errMsg = brdFileManager.formatError(languages, entry.row, "WrongKeyValue")
               .Replace("%1", entry.key)
               .Replace("%2", "AI_SW_FUNCTIONS")
               .Replace("%3", StringUtil.notNull(value))
               ;
      } catch (Exception) {
      }
      if (value == null) {
         if (errorMessages != null) {
            errorMessages.Add(errMsg);
         }
         return null;
      }
      // Split keeps empty tokens, so "a,,b" gives three tokens. A trailing comma adds an empty
      // token that counts toward the five required.
      string[] tokens = value.Split(',');
      if (tokens.Length < 5) {
         if (errorMessages != null) {
            errorMessages.Add(errMsg);
         }
         return null;
      }

      AI_SoftwareFunction newObj = new AI_SoftwareFunction();

      // The code name is set before onLanguageChange runs, because the description is looked up
      // with the code name as its message key.
      newObj.locCodeName = key.Trim();
      ((Ilocalized)newObj).onLanguageChange(brdFileManager, languages, errorMessages);

      // Category and unit are taken as trimmed text without further checks.
      newObj.locCategory = tokens[0].Trim();
      newObj.locMeasurementUnit = tokens[1].Trim();
      if (!NumberUtil.TryParse(tokens[2].Trim(), out newObj.locSelectsDigital)) {
         if (errorMessages != null) {
            errorMessages.Add(errMsg);
         }
         return null;
      }
      if (!NumberUtil.TryParse(tokens[3].Trim(), out newObj.locSupportsThresholds)) {
         if (errorMessages != null) {
            errorMessages.Add(errMsg);
         }
         return null;
      }
      if (!NumberUtil.TryParse(tokens[4].Trim(), out newObj.locSupportsCurve)) {
         if (errorMessages != null) {
            errorMessages.Add(errMsg);
         }
         return null;
      }
      // With five or six tokens, both scaling parameters stay null. With seven or more, both must
      // be named and found, and tokens after the seventh are ignored.
      if (tokens.Length >= 7) {
         string directScaling1Name = tokens[5].Trim();
         // A blank name leaves the field null, which the following check rejects, so a blank name
         // fails the same way as a name not found in parameters.
         if (!directScaling1Name.Equals("")) {
            newObj.locDirectScaling1Param = parameters[directScaling1Name];
         }
         if (newObj.locDirectScaling1Param == null) {
            if (errorMessages != null) {
               errorMessages.Add(errMsg);
            }
            return null;
         }

         string directScaling2Name = tokens[6].Trim();
         if (!directScaling2Name.Equals("")) {
            newObj.locDirectScaling2Param = parameters[directScaling2Name];
         }
         if (newObj.locDirectScaling2Param == null) {
            if (errorMessages != null) {
               errorMessages.Add(errMsg);
            }
            return null;
         }
      }

      return newObj;
   }



   /// <summary>
   /// Returns the trimmed code name taken from the entry key.
   /// </summary>
   public override string ToString() {
      if (locClosing) {
         Logger.LogError(ERR_OBJECT_CLOSED);
         return "";
      }

      return locCodeName;
   }



   /// <summary>
   /// This is an explicit interface implementation, so callers must cast to Ilocalized, as
   /// fromBrdFile does. It replaces the description with the message keyed by the code name.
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

      locLocalizedDescription = brdFileManager.getMessage(languages, locCodeName, true, errorMessages);
   }

}
}



// ****************************************************************************
// ****************************************************************************
// **   AI_SoftwareFunctions
// ****************************************************************************
// ****************************************************************************



namespace BoardPrg4.Biz {
/// <summary>
/// Being a List, it exposes Add, Clear and the indexer directly; only close and onLanguageChange
/// check the closing flag.
/// </summary>
public class AI_SoftwareFunctions: List<AI_SoftwareFunction>, Ilocalized {
   private bool locClosing;

   private const string ERR_OBJECT_CLOSED = "'AI_SoftwareFunctions' object already closed";

   public AI_SoftwareFunctions() {
      locClosing = false;
   }



   /// <summary>
   /// Items are closed before Clear so that each one drops its own references; a second call only
   /// logs.
   /// </summary>
   public void close() {
      if (locClosing) {
         Logger.LogError(ERR_OBJECT_CLOSED);
         return;
      }

      locClosing = true;

      foreach (AI_SoftwareFunction item in this) {
         item.close();
      }

      this.Clear();
   }



   /// <summary>
   /// Only a null manager gives null. A missing section gives an empty list, and false is passed to
   /// getSection here, while the per-entry lookup passes true to getEntry.
   /// </summary>
   public static AI_SoftwareFunctions fromBrdFile(BrdFileManager brdFileManager, Parameters parameters,
         ErrorUtil errorMessages, Languages languages) {
      if (brdFileManager == null) {
         Logger.LogError("brdFileManager is null");
         return null;
      }

      AI_SoftwareFunctions returnObj = new AI_SoftwareFunctions();

      BrdFileSection brdFileSection = brdFileManager.getSection("AI_SW_FUNCTIONS", false, errorMessages, languages);
      if (brdFileSection == null) {
         return returnObj;
      }

      // Each entry's key is passed back, so the item parser fetches the entry again through the
      // manager by that key.
      foreach (BrdFileEntry entry in brdFileSection.Values) {
         AI_SoftwareFunction item = AI_SoftwareFunction.fromBrdFile(entry.key, brdFileManager, parameters,
               errorMessages, languages);
         // Entries that fail to parse are left out; the list follows the enumeration order of the
         // section's Values.
         if (item != null) {
            returnObj.Add(item);
         }
      }

      return returnObj;
   }



   /// <summary>
   /// Re-reads every item's description for the given languages; after close nothing is refreshed.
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

      // Each item is cast to Ilocalized because its onLanguageChange is an explicit interface
      // implementation.
      foreach (AI_SoftwareFunction item in this) {
         ((Ilocalized)item).onLanguageChange(brdFileManager, languages, errorMessages);
      }
   }
}
}



// ****************************************************************************
// ****************************************************************************
// **   AI_Threshold
// ****************************************************************************
// ****************************************************************************



namespace BoardPrg4.Biz {
/// <summary>
/// Groups a threshold parameter with an optional delay parameter and an optional options parameter;
/// the constructor stores them as given.
/// </summary>
public class AI_Threshold {
   private bool locClosing;
   private GenericNumericParameter locThresholdParam;
   private GenericNumericParameter locDelayParam;        // May be null
   private BitsParameter locOptionsParam;                // May be null

   private const string ERR_OBJECT_CLOSED = "'AI_Threshold' object already closed";

   public AI_Threshold(GenericNumericParameter thresholdParam, GenericNumericParameter delayParam,
         BitsParameter optionsParam) {
      locClosing = false;

      locThresholdParam = thresholdParam;
      locDelayParam = delayParam;
      locOptionsParam = optionsParam;
   }



   /// <summary>
   /// A second call only logs; otherwise all three references are dropped.
   /// </summary>
   public void close() {
      if (locClosing) {
         Logger.LogError(ERR_OBJECT_CLOSED);
         return;
      }

      locClosing = true;

      locThresholdParam = null;
      locDelayParam = null;
      locOptionsParam = null;
   }



   public GenericNumericParameter thresholdParam {
      get {
         if (locClosing) {
            Logger.LogError(ERR_OBJECT_CLOSED);
            return null;
         }

         return locThresholdParam;
      }
   }



   public GenericNumericParameter delayParam {
      get {
         if (locClosing) {
            Logger.LogError(ERR_OBJECT_CLOSED);
            return null;
         }

         return locDelayParam;
      }
   }



   public BitsParameter optionsParam {
      get {
         if (locClosing) {
            Logger.LogError(ERR_OBJECT_CLOSED);
            return null;
         }

         return locOptionsParam;
      }
   }



   /// <summary>
   /// Joins the code names with single spaces, skipping absent parts; for example, threshold "T1",
   /// no delay and options "O1" give "T1 O1".
   /// </summary>
   public override string ToString() {
      if (locClosing) {
         Logger.LogError(ERR_OBJECT_CLOSED);
         return "";
      }

      string returnVal = locThresholdParam.codeName;
      if (locDelayParam != null) {
         returnVal += " " + locDelayParam.codeName;
      }
      if (locOptionsParam != null) {
         returnVal += " " + locOptionsParam.codeName;
      }
      return returnVal;
   }
}
}
