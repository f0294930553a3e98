/*
 * Holds a text setting in file, edit and default copies, edited through a labelled text box.
 * readFromFile keeps the trimmed stored text. initEdit picks the file value, or the default when
 * there is no file key, and the text box's Validating event copies typed text into the edit value.
 * confirmEdit moves the edit value to the file value, which writeToFile then stores as it is.
 * Every value-changing step ends by forwarding to the sub-options through the base class.
 */
namespace BoardPrg4.GenericBiz {

  // Libraries

  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;
  using Biz;
  using UI.UserControls;

  // Class

  public class StringOption: Option, ICloseable {

    // Private attributes

    private string                   locFileValue;
    private string                   locEditValue;
    private string                   locDefaultValue;

    private Label                    locLabel;
    private EnhancedTextBox          locTextBox;

    // Constructor

    public StringOption(string name, string msgKey, SpecificSettings.BaseElements fileBaseElement, string fileKey, List<Option> subOptions, string defaultValue): base (name, msgKey, null, fileBaseElement, fileKey, subOptions) {

      locFileValue    = "";
      locEditValue    = "";
      // Kept as given, so a null default stays null when used for editing and comparison.
      locDefaultValue = defaultValue;
      locLabel        = null;
      locTextBox      = null;
    }

    // ICloseable methods

    new public void close() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        // do not return - continue process
      }

      base.close();
      locFileValue    = null;
      locEditValue    = null;
      locDefaultValue = null;
      locLabel        = null;
      locTextBox      = null;
    }

    // Public methods

    public override void readFromFile(SpecificSettings settings) {

      locFileValue = "";

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      if (settings == null) {
        Logger.LogError("'settings' is null");
        return;
      }

      // The default is passed to the store lookup, so a missing key yields the default. The result
      // is trimmed whether it came from the store or from the default, and with no file key it is
      // empty.
      locFileValue = getValue(settings, locDefaultValue).Trim();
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

      setValue(settings, locFileValue);
      base.writeToFile(settings);
    }

    public override void initEdit() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      // With no file key the value is never stored, so editing starts from the default.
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

      locLabel       = new Label();
      locTextBox     = new EnhancedTextBox();

      if (panel != null) {
        panel.Controls.Add(locLabel);

        // Same stacking as the numeric option: two margins of gap, a 16-pixel label, then the text
        // box, leaving top below both.
        top += 2 * MARGIN;

        locLabel.Top      = top;
        locLabel.Height   = 16;
        top              += locLabel.Height;

        locLabel.Left     = MARGIN;
        locLabel.Width    = panel.Width - (2 * MARGIN);
        locLabel.Anchor   = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        locLabel.TextAlign = ContentAlignment.BottomLeft;

        panel.Controls.Add(locTextBox);

        locTextBox.Top    = top;
        top              += locTextBox.Height;

        locTextBox.Left   = MARGIN;
        locTextBox.Width  = panel.Width - (2 * MARGIN);
        locTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        locTextBox.TextAlign = HorizontalAlignment.Left;

        if (locFileKey.Length == 0) {
          locTextBox.ForeColor = Color.Red;
        }
      }

      if (languages != null) {
        locLabel.Text    = languages.getMessage(section, locMsgKey);
      } else {
        locLabel.Text    = locName;
      }
      locTextBox.Text    = locEditValue;
      // Text reaches the edit value only when the box validates, typically when focus leaves it.
      // Typed text is not trimmed, unlike values read from the store.
      locTextBox.Validating += manageChanged;
      updateControl();
    }

    public override void updateControl() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      // The == operator on strings compares content, so bold means the edited text differs from
      // the default.
      locTextBox.Font = new Font(locTextBox.Font, (locEditValue == locDefaultValue ? FontStyle.Regular : FontStyle.Bold));
    }

    public override void destroyControl(Panel panel) {

      locTextBox.Validating -= manageChanged;

      if (panel != null) {
        panel.Controls.Remove(locLabel);
        panel.Controls.Remove(locTextBox);
      }

      locLabel = null;
      locTextBox = null;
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

      locFileValue = "";

      // A value that is not a string clears the file value to an empty string.
      if (value.GetType() == typeof(string)) {
        locFileValue = ((string)value).Trim();
      }
    }

    // Private methods

    private void manageChanged(object sender, CancelEventArgs e) {

      // This handler never sets Cancel, so any text is accepted.
      locEditValue = ((EnhancedTextBox)sender).Text;
      updateControl();
    }
  }
}
