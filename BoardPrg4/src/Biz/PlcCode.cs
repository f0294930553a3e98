/*
 * Holds a board's PLC program in three byte images and maps the setpoints declared inside the edit
 * image onto a reserved block of numeric device parameters. fromBrdFile is the only way to build
 * an instance: it reads the setpoint block and the register numbers from the PLC and CONFIG
 * sections, and it marks the object supported only when every key parses. Most paths that change
 * an image then call adjustSetpoints, which enables, relabels and rescales the parameters and
 * raises onModified. readFromDevice pulls the image in chunks through the address and data
 * registers and checks its checksum. writeToDevice erases flash, writes it and leaves flash mode,
 * in that order. After close, most members log an error and return false, null or an error result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BoardPrg4.Biz {

  // ******************************************************************

  public class PlcCode : IValue, Ilocalized, IEditableItem, IIOItem, IUiObject, IDataReadWrite {

    // ******************************************************************
    // Private fields
    // ******************************************************************

    private bool locClosing;
    /// <summary>
    /// Comes from the CONFIG FlashEndian key (any non-zero number means true). Every PlcCodeImage
    /// and every PlcCodeImage.getSize/getCheckSum call receives it, so the images must be rebuilt
    /// whenever it changes.
    /// </summary>
    private bool locBigEndian;
    /// <summary>
    /// Becomes true only at the end of fromBrdFile, once every key has parsed. While false, the
    /// device read, device write, differences and password checks return without doing anything.
    /// </summary>
    private bool locSupported;
    /// <summary>
    /// Image being edited. File loads and copies from the device fill it, writeToDevice sends it,
    /// and adjustSetpoints reads its setpoint list.
    /// </summary>
    private PlcCodeImage locOnEdit;
    /// <summary>
    /// Image last read from the device or loaded by fromBynary. isDifferent compares it with the
    /// edit image.
    /// </summary>
    private PlcCodeImage locOnDevice;
    /// <summary>
    /// Snapshot taken by copyEditToSaved. isSaved compares the edit image against it.
    /// </summary>
    private PlcCodeImage locSaved;
    /// <summary>
    /// Parameters P.nnnn taken in order from FirstSPParameterNumber. A PLC setpoint's internalIndex
    /// selects an entry here, so the list order is the index order.
    /// </summary>
    private List<NumericParameter> locSetpoints;

    /// <summary>
    /// Register numbers read from CONFIG. They are passed unchanged to the CommWrapper flash and
    /// register calls and cast to UInt16 for register reads.
    /// </summary>
    private int locSequenceAnswerRegister;
    private int locSequenceStatusRegister;
    private int locStatusRegister;
    private int locCommandRegister;
    private int locAddressRegister;
    private int locDataRegister;
    /// <summary>
    /// Read from PlcMaxRegsForData. It is used as a byte count: the largest chunk per register read
    /// and the chunk size handed to flashWrite.
    /// </summary>
    private int locNumberOfDataBytes;

    // ******************************************************************
    // Constructor and close method
    // ******************************************************************

    private const string ERR_OBJECT_CLOSED = "'PlcCode' object already closed";
    /// <summary>
    /// The caller replaces %1 with the field name before logging.
    /// </summary>
    private const string ERR_FIELD_NULL = "'%1' field is null";

    /// <summary>
    /// Raised at the end of every adjustSetpoints pass with this object as sender and null
    /// arguments, so listeners can refresh the setpoint parameters.
    /// </summary>
    public event Parameter.ParameterModifiedEventHandler onModified;

    /// <summary>
    /// Private, so callers must obtain instances from fromBrdFile. The images and the setpoint list
    /// stay null until that method fills them.
    /// </summary>
    private PlcCode() {
      locClosing = false;
      locSupported = false;
      locBigEndian = false;
      locOnEdit = null;
      locOnDevice = null;
      locSaved = null;
      locSetpoints = null;
      locSequenceAnswerRegister = 0;
      locSequenceStatusRegister = 0;
      locStatusRegister = 0;
      locCommandRegister = 0;
      locAddressRegister = 0;
      locDataRegister = 0;
      locNumberOfDataBytes = 0;}


    /// <summary>
    /// Releases the setpoint list and closes all three images. A second call only logs an error.
    /// Afterwards, the null images and list are guarded by locClosing checks in the other members.
    /// </summary>
    public void close() {
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return; }
      locClosing = true;
      locSetpoints.Clear();
      locSetpoints = null;
      locOnEdit.close();
      locOnEdit = null;
      locOnDevice.close();
      locOnDevice = null;
      locSaved.close();
      locSaved = null; }


    /// <summary>
    /// Like the other public getters, this logs an error and returns a neutral value (false or
    /// null) after close instead of touching released state.
    /// </summary>
    public bool bigEndian {
      get {
        if (locClosing) {
          GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
          return false; }
        return this.locBigEndian; }}


    public bool supported {
      get {
        if (locClosing) {
          GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
          return false; }
        return this.locSupported; }}


    public PlcCodeImage onEdit {
      get {
        if (locClosing) {
          GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
          return null; }
        return this.locOnEdit; }}


    public PlcCodeImage onDevice {
      get {
        if (locClosing) {
          GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
          return null; }
        return this.locOnDevice; }}


    public List<NumericParameter> setpoints {
      get {
        if (locClosing) {
          GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
          return null; }
        return this.locSetpoints; }}

    // ******************************************************************
    // fromBrdFile
    // ******************************************************************

    public static PlcCode fromBrdFile(
        BrdFileManager brdFileManager,
        DeviceConfiguration devConf,
        Utility.ErrorUtil errorMessages,
        GenericBiz.Languages languages) {
      // Always returns a usable object once brdFileManager is non-null. Every missing or malformed
      // key adds a message (when errorMessages is given) and returns early with locSupported still
      // false and only the setpoints gathered so far. The PLC section can be absent, but CONFIG
      // and all register keys are required once the PLC keys exist.
      double tempDouble;

      if (brdFileManager == null) {
        GenericBiz.Logger.LogError("brdFileManager is null");
      return null; }

      // Empty images and list are set up first, so even an early return yields an object whose
      // members can be called without null checks.
      PlcCode plcCode = new PlcCode();
      plcCode.locSupported = false;
      plcCode.locOnEdit = new PlcCodeImage(plcCode.locBigEndian);
      plcCode.locOnDevice = new PlcCodeImage(plcCode.locBigEndian);
      plcCode.locSaved = new PlcCodeImage(plcCode.locBigEndian);
      plcCode.locSetpoints = new List<NumericParameter>();

      // An absent PLC section is not an error: the object simply stays unsupported.
      BrdFileSection sectionPlc = brdFileManager.getSection("PLC", false, errorMessages, languages);
      if (sectionPlc == null) {
        // PLC section not found - not supported
        return plcCode; }

      BrdFileEntry entryNSetpoints = sectionPlc["NumberOfSP"];
      BrdFileEntry entryFirstPReg = sectionPlc["FirstSPParameterNumber"];
      // If both PLC keys are missing the PLC is treated as absent without a message. If only one
      // is missing, that counts as a configuration error.
      if (entryNSetpoints == null && entryFirstPReg == null) {
        // PLC not supported
        return plcCode; }
      if (entryNSetpoints == null) {
        if (errorMessages != null)
          errorMessages.Add(brdFileManager.formatError(languages,
              ErrorLevel.Error, "MissingKey").
              Replace("%1", "NumberOfSP").Replace("%2", "PLC"));
        return plcCode; }
      if (entryFirstPReg == null) {
        if (errorMessages != null)
          errorMessages.Add(brdFileManager.formatError(languages,
              ErrorLevel.Error, "MissingKey").
              Replace("%1", "FirstSPParameterNumber").Replace("%2", "PLC"));
        return plcCode; }

      BrdFileSection sectionConfig = brdFileManager.getSection("CONFIG", true, errorMessages, languages);
      if (sectionConfig == null) {
        return plcCode; }
      BrdFileEntry entryFlashEndian = sectionConfig["FlashEndian"];
      if (entryFlashEndian == null) {
        if (errorMessages != null)
          errorMessages.Add(brdFileManager.formatError(languages,
              ErrorLevel.Error, "MissingKey").
              Replace("%1", "FlashEndian").Replace("%2", "CONFIG"));
        return plcCode; }
      tempDouble = 0.0;
      if (!Utility.NumberUtil.TryParse(entryFlashEndian.value, out tempDouble)) {
        if (errorMessages != null)
          errorMessages.Add(brdFileManager.formatError(languages,
              ErrorLevel.Error, "WrongKeyValue").
              Replace("%1", "FlashEndian").Replace("%2", "CONFIG").
              Replace("%3", entryFlashEndian.value));
        return plcCode; }
      // The images are created again here because PlcCodeImage takes the byte order at
      // construction, and the ones made above used the default false.
      plcCode.locBigEndian = (tempDouble != 0);
      plcCode.locOnEdit = new PlcCodeImage(plcCode.locBigEndian);
      plcCode.locOnDevice = new PlcCodeImage(plcCode.locBigEndian);
      plcCode.locSaved = new PlcCodeImage(plcCode.locBigEndian);

      // Only the first comma-separated field is used as the count. For example, "12,3" yields 12
      // setpoints.
      string[] parts = entryNSetpoints.value.Split(',');
      if (parts.Length < 1) {
        if (errorMessages != null)
          errorMessages.Add(brdFileManager.formatError(languages,
              ErrorLevel.Error, "WrongKeyValue").
              Replace("%1", "NumberOfSP").Replace("%2", "PLC").
              Replace("%3", entryNSetpoints.value));
        return plcCode; }
      tempDouble = 0.0;
      if (!Utility.NumberUtil.TryParse(parts[0], out tempDouble)) {
        if (errorMessages != null)
          errorMessages.Add(brdFileManager.formatError(languages,
              ErrorLevel.Error, "WrongKeyValue").
              Replace("%1", "NumberOfSP").Replace("%2", "PLC").
              Replace("%3", entryNSetpoints.value));
        return plcCode; }
      // The parsed double is truncated toward zero, so "12.9" gives 12. The same cast applies to
      // every register value below.
      int numPlcSetpoints = (int)tempDouble;
      tempDouble = 0.0;
      if (!Utility.NumberUtil.TryParse(entryFirstPReg.value, out tempDouble)) {
        if (errorMessages != null)
          errorMessages.Add(brdFileManager.formatError(languages,
              ErrorLevel.Error, "WrongKeyValue").
              Replace("%1", "FirstSPParameterNumber").Replace("%2", "PLC").
              Replace("%3", entryFirstPReg.value));
        return plcCode; }
      int firstPlcRegister = (int)tempDouble;

      string keyName;
      for (int i = 0; i < numPlcSetpoints; i++) {
        // The first register number is offset by the loop index and padded to four digits. For
        // example, first 120 and i = 3 give "P.0123". A missing parameter stops loading and leaves
        // the list partly filled.
        keyName = "P." + (firstPlcRegister + i).ToString("0000");
        NumericParameter parReg = (NumericParameter)devConf.parameters[keyName];
        if (parReg == null) {
          if (errorMessages != null)
            errorMessages.Add("PLC setpoint '" + keyName + "' does not exist");
          return plcCode; }
        plcCode.locSetpoints.Add(parReg); }

      // get some configuration parameters

      BrdFileEntry tempEntry = sectionConfig["PlcRegForSeqAnswer"];
      // The six CONFIG register keys below follow the same pattern: a missing or unparsable key
      // adds a message and returns with the object unsupported.
      if (tempEntry == null) {
        if (errorMessages != null)
       errorMessages.Add(brdFileManager.formatError(languages,
              ErrorLevel.Error, "MissingKey").
              Replace("%1", "PlcRegForSeqAnswer").Replace("%2", "CONFIG"));
        return plcCode; }
      tempDouble = 0.0;
      if (!Utility.NumberUtil.TryParse(tempEntry.value, out tempDouble)) {
        if (errorMessages != null)
          errorMessages.Add(brdFileManager.formatError(languages,
              ErrorLevel.Error, "WrongKeyValue").
              Replace("%1", "PlcRegForSeqAnswer").Replace("%2", "CONFIG").
              Replace("%3", tempEntry.value));
        return plcCode; }
      plcCode.locSequenceAnswerRegister = (int)tempDouble;

      tempEntry = sectionConfig["PlcRegForSeqStatus"];
      if (tempEntry == null) {
        if (errorMessages != null)
        errorMessages.Add(brdFileManager.formatError(languages,
              ErrorLevel.Error, "MissingKey").
              Replace("%1", "PlcRegForSeqStatus").Replace("%2", "CONFIG"));
        return plcCode; }
      tempDouble = 0.0;
      if (!Utility.NumberUtil.TryParse(tempEntry.value, out tempDouble)) {
        if (errorMessages != null)
          errorMessages.Add(brdFileManager.formatError(languages,
              ErrorLevel.Error, "WrongKeyValue").
              Replace("%1", "PlcRegForSeqStatus").Replace("%2", "CONFIG").
              Replace("%3", tempEntry.value));
        return plcCode; }
      plcCode.locSequenceStatusRegister = (int)tempDouble;

      tempEntry = sectionConfig["PlcRegForStatus"];
      if (tempEntry == null) {
        if (errorMessages != null)
        errorMessages.Add(brdFileManager.formatError(languages,
              ErrorLevel.Error, "MissingKey").
              Replace("%1", "PlcRegForStatus").Replace("%2", "CONFIG"));
        return plcCode; }
      tempDouble = 0.0;
      if (!Utility.NumberUtil.TryParse(tempEntry.value, out tempDouble)) {
        if (errorMessages != null)
          errorMessages.Add(brdFileManager.formatError(languages,
              ErrorLevel.Error, "WrongKeyValue").
              Replace("%1", "PlcRegForStatus").Replace("%2", "CONFIG").
              Replace("%3", tempEntry.value));
        return plcCode; }
      plcCode.locStatusRegister = (int)tempDouble;

      tempEntry = sectionConfig["PlcRegForAddress"];
      if (tempEntry == null) {
        if (errorMessages != null)
        errorMessages.Add(brdFileManager.formatError(languages,
              ErrorLevel.Error, "MissingKey").
              Replace("%1", "PlcRegForAddress").Replace("%2", "CONFIG"));
        return plcCode; }
      tempDouble = 0.0;
      if (!Utility.NumberUtil.TryParse(tempEntry.value, out tempDouble)) {
        if (errorMessages != null)
          errorMessages.Add(brdFileManager.formatError(languages,
              ErrorLevel.Error, "WrongKeyValue").
              Replace("%1", "PlcRegForAddress").Replace("%2", "CONFIG").
              Replace("%3", tempEntry.value));
        return plcCode; }
      plcCode.locAddressRegister = (int)tempDouble;

      tempEntry = sectionConfig["PlcRegForData"];
      if (tempEntry == null) {
        if (errorMessages != null)
        errorMessages.Add(brdFileManager.formatError(languages,
              ErrorLevel.Error, "MissingKey").
              Replace("%1", "PlcRegForData").Replace("%2", "CONFIG"));
        return plcCode; }
      tempDouble = 0.0;
      if (!Utility.NumberUtil.TryParse(tempEntry.value, out tempDouble)) {
        if (errorMessages != null)
          errorMessages.Add(brdFileManager.formatError(languages,
              ErrorLevel.Error, "WrongKeyValue").
              Replace("%1", "PlcRegForData").Replace("%2", "CONFIG").
              Replace("%3", tempEntry.value));
        return plcCode; }
      plcCode.locDataRegister = (int)tempDouble;

      tempEntry = sectionConfig["PlcRegForCmd"];
      if (tempEntry == null) {
        if (errorMessages != null)
        errorMessages.Add(brdFileManager.formatError(languages,
              ErrorLevel.Error, "MissingKey").
              Replace("%1", "PlcRegForCmd").Replace("%2", "CONFIG"));
        return plcCode; }
      tempDouble = 0.0;
      if (!Utility.NumberUtil.TryParse(tempEntry.value, out tempDouble)) {
        if (errorMessages != null)
          errorMessages.Add(brdFileManager.formatError(languages,
              ErrorLevel.Error, "WrongKeyValue").
              Replace("%1", "PlcRegForCmd").Replace("%2", "CONFIG").
              Replace("%3", tempEntry.value));
        return plcCode; }
      plcCode.locCommandRegister = (int)tempDouble;

      tempEntry = sectionConfig["PlcMaxRegsForData"];
      if (tempEntry == null) {
        if (errorMessages != null)
        errorMessages.Add(brdFileManager.formatError(languages,
              ErrorLevel.Error, "MissingKey").
              Replace("%1", "PlcMaxRegsForData").Replace("%2", "CONFIG"));
        return plcCode; }
      tempDouble = 0.0;
      if (!Utility.NumberUtil.TryParse(tempEntry.value, out tempDouble)) {
        if (errorMessages != null)
          errorMessages.Add(brdFileManager.formatError(languages,
              ErrorLevel.Error, "WrongKeyValue").
              Replace("%1", "PlcMaxRegsForData").Replace("%2", "CONFIG").
              Replace("%3", tempEntry.value));
        return plcCode; }
      plcCode.locNumberOfDataBytes = (int)tempDouble;

      // Supported is set before adjustSetpoints, because that method works from the (still empty)
      // edit image and disables every reserved parameter.
      plcCode.locSupported = true;
      plcCode.adjustSetpoints(devConf, errorMessages);
      return plcCode; }

    // ******************************************************************
    // Remove/adjust PLC setpoints (parameters) according to code image
    // ******************************************************************

    public void removePlc(
        DeviceConfiguration fileDevConf,
        Utility.ErrorUtil errorMessages) {
      // Clearing the edit image leaves it with no PLC setpoints, so the following adjustSetpoints
      // disables all reserved parameters and resets them to their defaults.
      locOnEdit.setImage(null, errorMessages);
      adjustSetpoints(fileDevConf, errorMessages); }


    /// <summary>
    /// Walks the setpoints declared in the edit image and reconfigures the matching reserved
    /// parameters. Each parameter's current device value is converted to raw units first, then the
    /// new scaling is applied and the value is converted back, so the raw number on the device is
    /// kept.
    /// </summary>
    private void adjustSetpoints(
        DeviceConfiguration devConf,
        Utility.ErrorUtil errorMessages) {
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return; }
        
      // iLast tracks the previously handled index so the gaps between declared indexes can be
      // disabled. For example, with 5 reserved parameters and PLC indexes 1 and 3, parameters 0, 2
      // and 4 are disabled. If an index is not above the previous one, the gap range is empty.
      int iLast = -1;
      foreach (ExtDevSetpoint setpoint in locOnEdit.plcSetpoints) {
        int iNow = setpoint.internalIndex;
        // An index past the reserved block is logged and skipped. It does not update iLast.
        if (iNow >= locSetpoints.Count) {
          GenericBiz.Logger.LogError("Too much setpoints defined in the PLC");
          continue;}

        disableSetpoints(iLast + 1, iNow - 1, devConf);
        iLast = iNow;

        NumericParameter par = locSetpoints[iNow];

        double tempDouble;
        // Converts the displayed device value back to a raw value using the old scaling: (value −
        // addend) / multiplier.
        par.parseNumeric(par.deviceValue, out tempDouble);
        tempDouble -= par.scalingAddend;
        tempDouble /= par.scalingMultiplier;

        string meas = "";
        string desc = setpoint.description;
        // A trailing parenthesised text becomes the measurement unit: "Speed (rpm)" gives
        // description "Speed" and unit "rpm". A "(" at position 0 is not split, so the whole text
        // stays as the description.
        int pos = desc.LastIndexOf("(");
        int pos2 = desc.LastIndexOf(")");
        if (pos > 0 && pos2 > pos) {
          meas = desc.Substring(pos + 1, pos2 - pos - 1).Trim();
          desc = desc.Substring(0, pos).Trim(); }

        // The arguments here differ from disableSetpoints, which passes true for the second flag
        // and the device configuration.
        par.setEnabled(true, false, null);
        par.setDescription(desc);
        par.setMeasurementUnit(meas);
        par.setProtectionLevel(setpoint.protectionLevel);
        // The PLC stores setpoints as fixed-point values with numberOfDecimalBits fraction bits.
        // For example, 2 bits give multiplier 1/4 = 0.25 with no addend.
        double tempDouble2 = 1.0;
        tempDouble2 /= Math.Pow(2.0, setpoint.numberOfDecimalBits);
        par.setScalingMultiplier(tempDouble2);
        par.setScalingAddend(0);

        // The view format must be set before the limits and the default, because formatNumeric is
        // used to render those values.
        par.setViewFormat(setpoint.getFormat());
        string tempString = "[" + par.formatNumeric(setpoint.minimumValue) +
          "; " + par.formatNumeric(setpoint.maximumValue) + "]";
        // Limits are given as text in the form "[min; max]", built from the PLC setpoint's bounds.
        par.setLimits(tempString, null, null, null);
        par.setDefaultValue(
            par.formatNumeric(setpoint.defaultValue), devConf.charSets);
        // Re-setting the current edit value makes it go through the new format and limits.
        par.setEditValue(par.editValue, devConf.charSets);

        // An empty device value means nothing has been read yet, so no value is rewritten.
        // Otherwise, the raw value from above is scaled with the new factors. For example, device
        // "2.5" with old multiplier 0.5 gives raw 5, and with 2 decimal bits the new display is
        // 1.25.
        if (par.deviceValue.Length > 0) {
          tempDouble *= par.scalingMultiplier;
          tempDouble += par.scalingAddend;
          par.setDeviceValue(
              par.formatNumeric(tempDouble), devConf.charSets); }
      }
      // Disables every reserved parameter after the last declared one. With no declared setpoints
      // this covers the whole list, from 0 to Count − 1.
      disableSetpoints(iLast + 1, locSetpoints.Count - 1, devConf);
      if (onModified != null)
        onModified(this, null); }


    /// <summary>
    /// The range is inclusive at both ends. When from is greater than to, nothing is changed.
    /// </summary>
    private void disableSetpoints(int from, int to,
        DeviceConfiguration devConf) {
      for (int i = from; i <= to; i++) {
        locSetpoints[i].setEnabled(false, true, devConf); }}

    // ******************************************************************
    // From / to text files
    // ******************************************************************

    public void fromMotFile(
        string filename, 
        DeviceConfiguration fileDevConf,
        Utility.ErrorUtil errorMessages) {
      // Loads a mot file into the edit image and updates the setpoints.
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return; }
      if (filename == null) {
        GenericBiz.Logger.LogError(ERR_FIELD_NULL.Replace("%1", "filename"));
        return; }

      List<byte> data = Utility.MotFileUtility.fromFile(filename, errorMessages);
      // Any entry in errorMessages, including entries added before this call, turns the data into
      // null, so the edit image is cleared instead of loaded.
      if (errorMessages != null && errorMessages.Count > 0) {
        data = null; }

      locOnEdit.setImage(data, errorMessages);
      adjustSetpoints(fileDevConf, errorMessages);

      // A zero flash size after setImage is treated as an unusable file. The message goes to the
      // caller's list, or to the log if no list was given.
      if (locOnEdit.flashSize == 0) {
        string errorMessage = "Wrong PLC file '" + filename + "'";
        if (errorMessages != null)
          errorMessages.Add(errorMessage);
        else
          GenericBiz.Logger.LogError(errorMessage); }
    }

    // ******************************************************************


    public void fromParFile(
        string[] lines, 
        DeviceConfiguration fileDevConf,
        Utility.ErrorUtil errorMessages) {
      // Counterpart of toParFile: the same loading steps as fromMotFile, but the program comes as
      // text lines taken from a parameter file.
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return; }
      if (lines == null) {
        GenericBiz.Logger.LogError(ERR_FIELD_NULL.Replace("%1", "stringValue"));
        return; }

      List<byte> data = Utility.MotFileUtility.fromStringArray(lines, errorMessages);
      if (errorMessages != null && errorMessages.Count > 0) {
        data = null; }

      locOnEdit.setImage(data, errorMessages);
      adjustSetpoints(fileDevConf, errorMessages);

      if (locOnEdit.flashSize == 0) {
        string errorMessage = "Wrong PLC lines";
        if (errorMessages != null)
          errorMessages.Add(errorMessage);
        else
          GenericBiz.Logger.LogError(errorMessage); }
    }

    // ******************************************************************


    public string[] toParFile() {
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return null; }

      // Serialises the edit image into lines that fromParFile can read back.
      return locOnEdit.toStringArray(); }

    // ******************************************************************
    // From / to binary format
    // ******************************************************************

    public void fromBynary(
        List<byte> data, 
        DeviceConfiguration fileDevConf,
        Utility.ErrorUtil errorMessages) {
      // Loads a raw image into the device image, not the edit image. readFromDevice calls it after
      // a successful checksum.
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return; }
      if (data == null) {
        string errorMessage = "Bynary image is null";
        if (errorMessages != null)
          errorMessages.Add(errorMessage);
        else
          GenericBiz.Logger.LogError(errorMessage);
        return; }

      int dataCount = data.Count;
      // Eight bytes is also the header size that readFromDevice reads first, before it knows the
      // full size.
      if (dataCount < 8) {
        string errorMessage = "PLC binary image is too small";
        if (errorMessages != null)
          errorMessages.Add(errorMessage);
        else
          GenericBiz.Logger.LogError(errorMessage); }

      else {
        // The size stored in the header must be neither 0 nor all ones, and it must not exceed the
        // bytes supplied. These checks only add messages: the data is still passed to setImage
        // below.
        UInt32 valToTest = PlcCodeImage.getSize(data, locBigEndian);
        if (valToTest == 0 || valToTest == UInt32.MaxValue) {
          string errorMessage = "Wrong size in PLC binary image";
          if (errorMessages != null)
            errorMessages.Add(errorMessage);
          else
            GenericBiz.Logger.LogError(errorMessage); }
        else
        if (valToTest > dataCount) {
          string errorMessage = "PLC binary image is too small";
          if (errorMessages != null)
            errorMessages.Add(errorMessage);
          else
            GenericBiz.Logger.LogError(errorMessage); }
      }

      // setImage gets the same message list, so its own errors are added to those from the checks
      // above.
      locOnDevice.setImage(data, errorMessages);
      adjustSetpoints(fileDevConf, errorMessages);

      // A zero flash size after loading adds one more message, on top of any added by the size
      // checks.
      if (locOnDevice.flashSize == 0) {
        string errorMessage = "Wrong PLC binary image";
        if (errorMessages != null)
          errorMessages.Add(errorMessage);
        else
          GenericBiz.Logger.LogError(errorMessage); }
    }

    // ******************************************************************
    // Ilocalized implementation
    // ******************************************************************

    void Ilocalized.onLanguageChange(BrdFileManager brdFileManager,
        GenericBiz.Languages languages, Biz.Utility.ErrorUtil errorMessages) {
      // no action needed
    }

    // ******************************************************************
    // IValue implementation
    // ******************************************************************

    void IValue.setToDefaultValue(DeviceConfiguration devConf) {
      // Clearing the edit image leaves no PLC setpoints, so adjustSetpoints disables all reserved
      // parameters. Passing null for the messages means any problems go to the log.
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return; }

      locOnEdit.setImage(null, null);
      adjustSetpoints(devConf, null); }


    /// <summary>
    /// Same effect as setToDefaultValue: the minimum for a PLC program is taken to be no program.
    /// </summary>
    void IValue.setToMinimunValue(DeviceConfiguration devConf) {
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return; }

      locOnEdit.setImage(null, null);
      adjustSetpoints(devConf, null); }


    /// <summary>
    /// Only the closed-state check runs here; the images and setpoints are not changed.
    /// </summary>
    void IValue.setToMaximumValue(DeviceConfiguration devConf) {
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return; }
      // nothing to do, PLC couldn't be editeable
      }


    void IValue.setToRandomValue(DeviceConfiguration devConf) {
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return; }
      // nothing to do, PLC couldn't be editeable
      }


    /// <summary>
    /// An empty edit image (flash size 0) counts as the default state, matching what
    /// setToDefaultValue produces.
    /// </summary>
    bool IValue.isDefault(DeviceConfiguration devConf) {
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return false; }

      return locOnEdit.flashSize == 0; }

    // ******************************************************************
    // IEditableItem implementation
    // ******************************************************************

    void IEditableItem.copyDeviceToEdit(DeviceConfiguration devConf) {
      // Replaces the edit image with the device image, then rebuilds the setpoint parameters from
      // the newly copied edit image.
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return; }

      locOnDevice.copyTo(locOnEdit);
      adjustSetpoints(devConf, null);
    }


    /// <summary>
    /// Takes the snapshot that isSaved compares against. The edit image is not changed, but the
    /// setpoints are still refreshed.
    /// </summary>
    void IEditableItem.copyEditToSaved(DeviceConfiguration devConf) {
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return; }

      locOnEdit.copyTo(locSaved);
      adjustSetpoints(devConf, null); }


    /// <summary>
    /// Returns true after close, so a closed object is reported as changed.
    /// </summary>
    bool IEditableItem.isDifferent() {
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return true; }

      return (!locOnEdit.isEqualTo(locOnDevice)); }


    /// <summary>
    /// Compares the edit image with the snapshot taken by copyEditToSaved.
    /// </summary>
    bool IEditableItem.isSaved() {
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return false; }
      return locOnEdit.isEqualTo(locSaved); }


    void IEditableItem.setEnabled(bool value, bool setDefault,
        DeviceConfiguration devConf) {
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED); }
      // nothing to do
      }


    /// <summary>
    /// When not closed, the PLC item always reports enabled and visible.
    /// </summary>
    bool IEditableItem.isEnabled() {
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return false; }
      return true; }


    bool IEditableItem.isVisible(bool connected) {
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return false; }
      return true; }

    // ******************************************************************
    // IIOItem implementation
    // ******************************************************************

    bool IIOItem.isFunAtDisabledValue() {
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return false; }
      return false; }


    /// <summary>
    /// Unlike the IUiObject version, this delegates without its own closed check; the IEditableItem
    /// implementation logs and returns true.
    /// </summary>
    bool IIOItem.isDifferent() {
      return ((IEditableItem)this).isDifferent(); }


    /// <summary>
    /// Always Manufacturer, whatever the image contains or whether the PLC is supported.
    /// </summary>
    ProtectionLevel IIOItem.getProtectionLevel() {
      return ProtectionLevel.Manufacturer; }


    /// <summary>
    /// The IIOItem and IUiObject reset and copy members delegate to the IValue and IEditableItem
    /// implementations, so their behaviour is defined in one place.
    /// </summary>
    void IIOItem.setToDefaultValue(DeviceConfiguration devConf) {
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return; }
      ((IValue)this).setToDefaultValue(devConf); }


    void IIOItem.copyDeviceToEdit(DeviceConfiguration devConf) {
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return; }
      ((IEditableItem)this).copyDeviceToEdit(devConf); }

    // ******************************************************************
    // IUiObject implementation
    // ******************************************************************

    bool IUiObject.isDifferent() {
      // Returns false after close, while IIOItem.isDifferent returns true in the same state.
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return false; }
      return ((IEditableItem)this).isDifferent(); }


    /// <summary>
    /// Reports the flag set by fromBrdFile.
    /// </summary>
    bool IUiObject.isSupported() {
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return false; }
      return locSupported; }


    void IUiObject.setToDefaultValue(DeviceConfiguration devConf) {
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return; }
      ((IValue)this).setToDefaultValue(devConf); }


    void IUiObject.copyDeviceToEdit(DeviceConfiguration devConf) {
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return; }
      ((IEditableItem)this).copyDeviceToEdit(devConf); }

    // ******************************************************************
    // check if password with higher level is needed
    // ******************************************************************

    public void checkHigherPasswordLevel(
        ref ProtectionLevel level, bool onlyModified) {
      // The level is passed by reference and shared across items. Here it can only be raised, to
      // at least None, and only when the PLC is supported.
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return; }
      if (!locSupported) {
        return; }

      if (level < ProtectionLevel.None) {
        level = ProtectionLevel.None; }

    }

    // ******************************************************************
    // check differences in PLC code
    // ******************************************************************

    public void getDifferences(
        DeviceConfiguration devConf,
        GenericBiz.Languages languages,
        Utility.ListWithClose<DataReadWriteDifference> differences) {
      // Adds a single entry showing the whole device image next to the whole edit image, and only
      // when the PLC is supported and the two images differ.
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return; }
      if (devConf == null) {
        GenericBiz.Logger.LogError("devConf is null");
        return; }
      if (differences == null) {
        GenericBiz.Logger.LogError("differences is null");
        return; }
      if (!locSupported) {
        return; }
      if (!((IEditableItem)this).isDifferent()) {
        return; }

      // The title comes from the "Plc" message of the "DifferencesForm" group. Both sides are
      // rendered with PlcCodeImage.ToString.
      DataReadWriteDifference diff = new DataReadWriteDifference(
          languages.getMessage("DifferencesForm", "Plc"),
          locOnDevice.ToString(),
          locOnEdit.ToString());
      differences.Add(diff);
    }

    // ******************************************************************
    // read from device
    // ******************************************************************

    public IDataReadWriteResult readFromDevice(
        bool onlyModified,
        string messagekey,
        Biz.Comm.CommWrapper commWrapper,
        DeviceConfiguration devConf,
        UI.ProgressDelegate progressCallback,
        Biz.Comm.CommWrapper.AskForStringPassword passwordCallback,
        Utility.ErrorUtil errorMessages,
        GenericBiz.Languages languages,
        ref object auxObject) {
      // auxObject is always set to null, whatever result is returned.
      auxObject = null;

      // check general conditions
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return IDataReadWriteResult.error; }
      if (commWrapper == null) {
        GenericBiz.Logger.LogError("commWrapper is null");
        return IDataReadWriteResult.error; }

      // Unsupported or unchanged (when onlyModified) counts as success with nothing read.
      IDataReadWriteResult result = IDataReadWriteResult.ok;
      if (!locSupported) {
        return result; }
      if (onlyModified && !((IEditableItem)this).isDifferent()) {
        return result; }

      // The device image is cleared before reading, so the early ok returns below (all-0xFF header
      // or checksum mismatch) leave it empty.
      locOnDevice.setImage(null, errorMessages);
      if (progressCallback != null)
        progressCallback(UI.ProgressAction.show, messagekey, 0, 10, 0);
      // The progress callback's return value is an abort request. When it returns true, the bar is
      // hidden and abort is returned.
      if (progressCallback != null &&
          progressCallback(UI.ProgressAction.update, null, 0, 0, 1)) {
        progressCallback(UI.ProgressAction.hide, null, 0, 0, 0);
        return IDataReadWriteResult.abort; }

      // read first 4 registers (header)
      List<byte> readImage = new List<byte>();
      // progressPart is the flash offset sent to the device. totalProgressPart counts the bytes
      // received. Both start at 0 and move together.
      UInt32 progressPart = 0;
      UInt32 totalProgressPart = 0; // 2 x 16bits + progress bar
      List<UInt16> readData0 = new List<UInt16>();
      List<UInt16> writeData = new List<UInt16>();
      // The 32-bit offset goes into two 16-bit registers, low half first. For example, offset 72
      // is sent as [72, 0].
      writeData.Add((UInt16)(progressPart & 0x0000ffff));
      writeData.Add((UInt16)(progressPart >> 16));
      // Writes the offset to the address registers and reads 4 data registers, i.e. the 8-byte
      // header, with up to 3 attempts as passed.
      if (commWrapper.readAndWriteHoldingRegistersWithLogin(devConf, passwordCallback,
            (UInt16)locAddressRegister, 2, writeData,
            (UInt16)locDataRegister, 4, readData0, 3) != 0) {
        if (progressCallback != null)
          progressCallback(UI.ProgressAction.hide, null, 0, 0, 0);
        return IDataReadWriteResult.error; }

      // copy data and check if the first 4 bytes are equal to 0xff (no plc code)
      for (int j = 0; j < 4; j ++) {
        // Each 16-bit register is split with its low byte first, then its high byte.
        readImage.Add((byte)(readData0[j] & 0xff));
        readImage.Add((byte)(readData0[j] >> 8)); }
      bool allFFs = true;
      // Only the first 4 of the 8 header bytes are tested for 0xFF.
      for (int j = 0; j < 4; j ++) {
        if (readImage[j] != 0xff) {
          allFFs = false;
          break; }}
      if (allFFs) {
        // end OK, no plc code
        if (progressCallback != null)
          progressCallback(UI.ProgressAction.hide, null, 0, 0, 0);
        return result; }

      // The 8 header bytes are already in readImage, so both counters move past them before the
      // body is read.
      progressPart += 8;
      totalProgressPart += 8;

      // calculate whole size to read, show progress bar
      UInt32 fullSize = PlcCodeImage.getSize(readImage, locBigEndian);
      // A size below the 8 header bytes, or all ones, is rejected. The progress bar is hidden
      // before returning the error.
      if (fullSize < totalProgressPart || fullSize == UInt32.MaxValue) {
        string errorMessage = "Wrong size in PLC binary image";
        if (errorMessages != null)
          errorMessages.Add(errorMessage);
        else
          GenericBiz.Logger.LogError(errorMessage);
        if (progressCallback != null)
          progressCallback(UI.ProgressAction.hide, null, 0, 0, 0);
        return IDataReadWriteResult.error; }
      // The bar was first shown with a maximum of 10. From here its maximum is the full image size
      // in bytes.
      UInt32 pendingSize = fullSize - totalProgressPart;
      if (progressCallback != null)
        progressCallback(UI.ProgressAction.show, messagekey, 0, (int)fullSize, 0);

      // read sections
      while (pendingSize > 0) {
        UInt32 readNow;
        bool isOdd = false;
        // Reads are at most locNumberOfDataBytes bytes each. A shorter final chunk is rounded up
        // to an even count because registers hold 2 bytes. For example, fullSize 141 with 64-byte
        // chunks reads 64, 64, then 5 rounded to 6, and the extra byte is dropped afterwards.
        if (pendingSize > locNumberOfDataBytes) {
          readNow = (UInt32)locNumberOfDataBytes; }
        else {
          readNow = pendingSize;
          if ((readNow & 0x01) != 0) {
            readNow ++;
            isOdd = true; }}
        // The position reported is where the bar will be after this chunk.
        if (progressCallback != null &&
            progressCallback(UI.ProgressAction.update, null, 0, 0,
                (int)(totalProgressPart + readNow))) {
          progressCallback(UI.ProgressAction.hide, null, 0, 0, 0);
          return IDataReadWriteResult.abort; }
        writeData = new List<UInt16>();
        // Each chunk first writes its own start offset, so the device serves the next block.
        writeData.Add((UInt16)(progressPart & 0x0000ffff));
        writeData.Add((UInt16)(progressPart >> 16));
        if (commWrapper.readAndWriteHoldingRegistersWithLogin(devConf, passwordCallback,
              (UInt16)locAddressRegister, 2, writeData,
              (UInt16)locDataRegister, (UInt16)(readNow >> 1), readData0, 3) != 0) {
          // error reading data
          if (progressCallback != null)
            progressCallback(UI.ProgressAction.hide, null, 0, 0, 0);
          return IDataReadWriteResult.error; }
        // readNow >> 1 is the register count: 6 bytes give 3 registers.
        for (int j = 0; j < readNow >> 1; j++) {
          readImage.Add((byte)(readData0[j] & 0xff));
          readImage.Add((byte)(readData0[j] >> 8)); }
        // Removes the padding byte added for an odd final chunk and restores the true count, so
        // the offsets stay exact.
        if (isOdd) {
          readImage.RemoveAt(readImage.Count - 1);
          readNow --; }
        // pendingSize is recomputed from fullSize rather than decremented, so the loop ends
        // exactly when fullSize bytes have been received.
        progressPart += readNow;
        totalProgressPart += readNow;
        pendingSize = fullSize - totalProgressPart;

      }
      if (progressCallback != null)
        progressCallback(UI.ProgressAction.hide, null, 0, 0, 0);

      // check the crc of the plc code
      // calculte the crc from the first byte in the array,
      // it's different from PlcCodeImage.getCheckSum()
      UInt16 crc = 0;
      // The sum is a byte-wise total kept in 16 bits, so it wraps at 65536, and then all its bits
      // are inverted. For example, a total of 0x0123 gives crc 0xFEDC.
      for (UInt32 j = 2; j < readImage.Count; j ++) { // omit first size field
        crc += readImage[(int)j]; }
      crc ^= 0xFFFF;

      // The expected checksum is read from the image itself, using the same byte order as the size
      // field.
      UInt16 codeCrc = PlcCodeImage.getCheckSum(readImage, locBigEndian);
      // A mismatch returns ok without loading anything, so the device image keeps the empty state
      // set before the read.
      if (crc != codeCrc) {
        return IDataReadWriteResult.ok; }  // couldn't read checksum

      // all OK
      fromBynary(readImage, devConf, errorMessages);

      return result; }

    // ******************************************************************
    // write to device
    // ******************************************************************

    public IDataReadWriteResult writeToDevice(
        bool onlyModified,
        string messagekey,
        Biz.Comm.CommWrapper commWrapper,
        DeviceConfiguration devConf,
        UI.ProgressDelegate progressCallback,
        Biz.Comm.CommWrapper.AskForStringPassword passwordCallback,
        Utility.ErrorUtil errorMessages,
        GenericBiz.Languages languages,
        ref object auxObject) {
      // As in readFromDevice, auxObject is always set to null on every path.
      auxObject = null;

      // check general conditions
      if (locClosing) {
        GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
        return IDataReadWriteResult.error; }

      // Unsupported counts as success without touching the device. This check comes before the
      // flash command checks, so an unsupported PLC never fails on them.
      IDataReadWriteResult result = IDataReadWriteResult.ok;
      if (!locSupported) {
        return result; }

      if (commWrapper == null) {
        GenericBiz.Logger.LogError("commWrapper is null");
        return IDataReadWriteResult.error; }
      // All three flash command codes must be non-negative before any flash operation starts.
      if (devConf.flashCommandErase < 0) {
        GenericBiz.Logger.LogError("flashCommandErase not valid");
        return IDataReadWriteResult.error; }
      if (devConf.flashCommandWrite < 0) {
        GenericBiz.Logger.LogError("flashCommandWrite not valid");
        return IDataReadWriteResult.error; }
      if (devConf.flashCommandExit < 0) {
        GenericBiz.Logger.LogError("flashCommandExit not valid");
        return IDataReadWriteResult.error; }
      if (onlyModified && !((IEditableItem)this).isDifferent()) {
        return result; }

      if (progressCallback != null)
        progressCallback(UI.ProgressAction.show, messagekey, 0, 10, 0);
      // An abort requested at this first progress step skips the erase and write, but the flash
      // exit below still runs.
      if (progressCallback != null &&
          progressCallback(UI.ProgressAction.update, null, 0, 0, 1)) {
        result = IDataReadWriteResult.abort; }

      // erase flash
      if (result == IDataReadWriteResult.ok &&
          commWrapper.flashErase(0, 0, locCommandRegister,
              devConf.flashCommandErase,  devConf.flashEraseDelayMs,
              locStatusRegister, locSequenceAnswerRegister,
              locSequenceStatusRegister, devConf.sequenceStatusCompleted, 3) != 0) {
        // Erase runs only while the result is still ok.
        result = IDataReadWriteResult.error; }

      // write flash
      if (result == IDataReadWriteResult.ok) {
        // flashWrite sets this flag through ref. When set, a write failure is reported as abort
        // rather than error.
        bool doubleComWrapperTimeout = false;
        // Sends the whole edit image from offset 0 in chunks of locNumberOfDataBytes, through the
        // address and command registers.
        if (commWrapper.flashWrite(ref doubleComWrapperTimeout,
              progressCallback, messagekey, locOnEdit.image,
              0, 0, locAddressRegister, locCommandRegister, devConf.flashCommandWrite,
              devConf.flashProgDelayMs, locNumberOfDataBytes,
              locSequenceAnswerRegister, locSequenceStatusRegister,
              devConf.sequenceStatusCompleted, 3) != 0) {
          // error
          result = IDataReadWriteResult.error;
          // Only a failed write can turn into abort; a successful write ignores the flag.
          if (doubleComWrapperTimeout) {
            result = IDataReadWriteResult.abort; }
          }}

      // stop flash mode
      if (commWrapper.flashExit(locCommandRegister, devConf.flashCommandExit,
            locStatusRegister, locSequenceAnswerRegister,
            locSequenceStatusRegister,
            devConf.sequenceStatusCompleted, 3) != 0) {
        // The exit command is sent whatever happened before, so the device is asked to leave flash
        // mode even after an abort or an error; a failed exit turns the result into error.
        result = IDataReadWriteResult.error; }

      if (progressCallback != null)
        progressCallback(UI.ProgressAction.hide, null, 0, 0, 0);

      // sleep process because some b-loaders reset after flash
      // and init phase can mix with write values commands
      System.Threading.Thread.Sleep(1000);

      // The sleep above runs on every path that reaches the flash sequence, including abort and
      // error.
      return result; }
  }}
