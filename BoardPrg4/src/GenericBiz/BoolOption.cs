/*
 * Holds one true/false setting in three copies: the value read from or confirmed for the settings
 * store, the value being edited, and a fixed default. readFromFile loads the stored text into the
 * file value. initEdit or initEditAsDefault copies a value into the edit copy, the check box made
 * by createControl changes it, and confirmEdit copies it back so writeToFile can store it as "1"
 * or "0". Each of these steps ends by passing the same call to the sub-options through the base
 * class.
 */
namespace BoardPrg4.GenericBiz {

  // Libraries

  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Windows.Forms;
  using Biz;

  // Class

  public class BoolOption: Option, ICloseable {

    // Private attributes

    private CheckBox    locCheckBox;
    /// <summary>
    /// Value as last read from the settings or confirmed from an edit; writeToFile stores this one
    /// and getCurrentValue returns it.
    /// </summary>
    private bool        locFileValue;
    /// <summary>
    /// Working value tied to the check box between initEdit and confirmEdit.
    /// </summary>
    private bool        locEditValue;
    private bool        locDefaultValue;

    // Constructor

    public BoolOption(string name, string msgKey, SpecificSettings.BaseElements fileBaseElement, string fileKey, List<Option> subOptions, bool defaultValue): base(name, msgKey, null, fileBaseElement, fileKey, subOptions) {

      locFileValue    = false;
      locEditValue    = false;
      locDefaultValue = defaultValue;
      locCheckBox     = null;
    }

    // ICloseable methods

    new public void close() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        // do not return - continue process
      }

      base.close();
      locCheckBox = null;
    }

    // Public methods

    public override void readFromFile(SpecificSettings settings) {

      locFileValue = false;

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      if (settings == null) {
        Logger.LogError("'settings' is null");
        return;
      }

      // The default is passed as text, so a missing key yields "1" or "0". Any integer is
      // accepted: "2" reads as true and "0" as false, while text that is not an integer falls back
      // to the default.
      string w = getValue(settings, locDefaultValue ? "1" : "0").Trim();
      int i = 0;

      if (!int.TryParse(w, out i)) {
        i = locDefaultValue ? 1 : 0;
      }

      locFileValue = (i != 0);
      base.readFromFile(settings);
    }

    public override void writeToFile(SpecificSettings settings) {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      if (settings == null) {
        Logger.LogError("'settings' is null");
        return;
      }

      string w = (locFileValue ? "1" : "0");

      setValue(settings, w);
      base.writeToFile(settings);
    }

    public override void initEdit() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      // An option with no file key is never stored, so its edit starts from the default rather
      // than from the file value.
      if (locFileKey.Length > 0) {
        locEditValue = locFileValue;
      } else {
        locEditValue = locDefaultValue;
      }

      base.initEdit();
    }

    public override void initEditAsDefault() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      locEditValue = locDefaultValue;

      base.initEditAsDefault();
    }

    public override void confirmEdit() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      locFileValue = locEditValue;

      base.confirmEdit();
    }

    public override void createControl(Languages languages, string section, Panel panel, ref int top) {

      locCheckBox          = new CheckBox();
      locCheckBox.AutoSize = true;

      if (panel != null) {
        panel.Controls.Add(locCheckBox);

        // Each option moves the shared top offset down by a margin plus its own height, so the
        // next option's controls start below this check box.
        top += MARGIN;

        locCheckBox.Top   = top;
        top              += locCheckBox.Height;

        locCheckBox.Left  = MARGIN;
        locCheckBox.Width = panel.Width - (2 * MARGIN);
        // Red text marks an option with no file key, one whose value is not saved to the settings.
        if (locFileKey.Length == 0) {
          locCheckBox.ForeColor = Color.Red;
        }
      }

      if (languages != null) {
        locCheckBox.Text = languages.getMessage(section, locMsgKey);
      } else {
        locCheckBox.Text = locName;
      }

      locCheckBox.Checked        = locEditValue;
      // Each change of the check box copies its state into the edit value; destroyControl removes
      // this handler again.
      locCheckBox.CheckedChanged += manageCheckedChanged;
      updateControl();
    }

    public override void updateControl() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      // Bold marks an edit value that differs from the default, and regular marks one that matches
      // it.
      locCheckBox.Font = new Font(locCheckBox.Font, (locEditValue == locDefaultValue ? FontStyle.Regular : FontStyle.Bold));
    }

    public override void destroyControl(Panel panel) {

      locCheckBox.CheckedChanged -= manageCheckedChanged;
      if (panel != null) {
        panel.Controls.Remove(locCheckBox);
      }
      locCheckBox = null;
    }

    public override object getCurrentValue() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return false;
      }

      return locFileValue;
    }

    public override void setCurrentValue(object value) {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      locFileValue = false;

      // Any value that is not a boxed bool leaves the file value false.
      if (value.GetType() == typeof(bool)) {
        locFileValue = (bool)value;
      }
    }

    // Private methods

    private void manageCheckedChanged(object sender, EventArgs e) {

      locEditValue = ((CheckBox)sender).Checked;
      updateControl();
    }
  }
}
