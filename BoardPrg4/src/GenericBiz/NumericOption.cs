/*
 * Holds a numeric setting kept between a minimum and a maximum and shown as text through a format
 * string. readFromFile parses the stored text into the file value, and initEdit copies that value
 * (or the default) into the edit value. The labelled text box made by createControl edits it,
 * checking the range on validation. confirmEdit copies it back, and writeToFile stores it in
 * formatted form. Parsing always passes through the view format, so stored, edited and displayed
 * values agree at the precision the format shows.
 */
namespace BoardPrg4.GenericBiz {

  // Libraries

  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;
  using Biz;
  using Biz.Utility;
  using UI.UserControls;

  // Class

  public class NumericOption: Option, ICloseable {

    // Private attributes

    private double                   locMinValue;
    private double                   locMaxValue;
    /// <summary>
    /// Format string used for every conversion to text: display, storage, and the rounding step
    /// inside parse.
    /// </summary>
    private string                   locViewFormat;

    private double                   locFileValue;
    private double                   locEditValue;
    private double                   locDefaultValue;

    private Label                    locLabel;
    private EnhancedTextBox          locTextBox;

    // Constructor

    public NumericOption(double minValue, double maxValue, string viewFormat, string name, string msgKey, SpecificSettings.BaseElements fileBaseElement, string fileKey, List<Option> subOptions, double defaultValue): base(name, msgKey, null, fileBaseElement, fileKey, subOptions) {

      locMinValue     = minValue;
      locMaxValue     = maxValue;
      locViewFormat   = viewFormat;

      // Both working values start at the minimum, not the default, until readFromFile or initEdit
      // replaces them.
      locFileValue    = minValue;
      locEditValue    = minValue;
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
      locViewFormat = null;
      locLabel      = null;
      locTextBox    = null;
    }

    // Private methods

    private string format(double value) {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return "";
      }

      return value.ToString(locViewFormat);
    }

    private double parse(string value) {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return locDefaultValue;
      }

      double result = locDefaultValue;

      // normalize value
      if (!NumberUtil.TryParse(value, out result)) {
        // Text that does not parse becomes the default, which is then rounded the same way as
        // parsed input.
        result = locDefaultValue;
      }
      // Formatting and then parsing again rounds the number to what the view format shows. For
      // example, with format "0.00" the input "3.14159" becomes 3.14, so the value kept matches
      // the text the user sees.
      value = format(result);
      // interpret value
      NumberUtil.TryParse(value, out result);

      return result;
    }

    private void validating(object sender, CancelEventArgs e) {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      double v = parse(((EnhancedTextBox)sender).Text);

      // Out-of-range input cancels validation, which in Windows Forms keeps focus in the text box,
      // and leaves the edit value as it was.
      if (v < locMinValue) {
        e.Cancel = true;
        return;
      }
      if (v > locMaxValue) {
        e.Cancel = true;
        return;
      }

      // Storing the accepted value and calling updateControl rewrites the box with the rounded,
      // formatted text.
      locEditValue = v;
      updateControl();
    }

    // Public methods

    public override void readFromFile(SpecificSettings settings) {

      // Reset to the minimum first, so an early return leaves a known value.
      locFileValue = locMinValue;

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      if (settings == null) {
        Logger.LogError("'settings' is null");
        return;
      }

      // A missing key yields the formatted default, which parse reads back. With no file key,
      // getValue returns an empty string, and if that does not parse it also becomes the default.
      locFileValue  = parse(getValue(settings, format(locDefaultValue)).Trim());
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

      setValue(settings, format(locFileValue));
      base.writeToFile(settings);
    }

    public override void initEdit() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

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

        // Two margins of gap, the 16-pixel label, then the text box height are added to top, so
        // the next option is placed below both controls.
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
        locLabel.Text        = languages.getMessage(section, locMsgKey);
      } else {
        locLabel.Text        = locName;
      }
      locTextBox.Text        = format(locEditValue);
      // Typed text reaches the edit value only on validation, not on each keystroke.
      locTextBox.Validating += validating;
      updateControl();
    }

    public override void updateControl() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      // Reformatting here replaces whatever the user typed with the formatted edit value after
      // each accepted validation.
      locTextBox.Text = format(locEditValue);
      locTextBox.Font = new Font(locTextBox.Font, (locEditValue == locDefaultValue ? FontStyle.Regular : FontStyle.Bold));
    }

    public override void destroyControl(Panel panel) {

      locTextBox.Validating -= validating;
      if (panel != null) {
        panel.Controls.Remove(locLabel);
        panel.Controls.Remove(locTextBox);
      }

      locLabel   = null;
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

      locFileValue = locDefaultValue;

      // Only a boxed double is taken; an int or any other numeric type falls back to the default.
      if (value.GetType() == typeof(double)) {
        locFileValue = (double)value;
      }
    }
  }
}
