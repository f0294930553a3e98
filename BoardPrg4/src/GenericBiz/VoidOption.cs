/*
 * Option with no value of its own that serves as a grouping node in the option tree. It is the one
 * option type here that takes an image key; the others pass null. Its read, write and edit methods
 * only forward to its sub-options. It creates no controls and reports null as its current value,
 * so only its name, keys and children matter.
 */
namespace BoardPrg4.GenericBiz {
  // Libraries

  using System.Collections.Generic;
  using System.Windows.Forms;
  using Biz;
  using Biz.Utility;

  // Class

  public class VoidOption: Option, ICloseable {

    // Constructor

    public VoidOption(string name, string msgKey, string imageKey, SpecificSettings.BaseElements fileBaseElement, string fileKey, List<Option> subOptions): base(name, msgKey, imageKey, fileBaseElement, fileKey, subOptions) {
    }

    // ICloseable methods

    new public void close() {

      // Closing twice logs here, and then the base class logs again and returns.
      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        // do not return - continue process
      }

      base.close();
    }

    // Public methods

    public override void readFromFile(SpecificSettings settings) {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      if (settings == null) {
        Logger.LogError("'settings' is null");
        return;
      }

      // No value of its own is read; only the children are loaded.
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

      base.writeToFile(settings);
    }

    public override void initEdit() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      base.initEdit();
    }

    public override void initEditAsDefault() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      base.initEditAsDefault();
    }

    public override void confirmEdit() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      base.confirmEdit();
    }

    public override void createControl(Languages languages, string section, Panel panel, ref int top) {

      // Adds nothing to the panel and leaves top unchanged, so the following options start at the
      // same position.
      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }
    }

    public override void updateControl() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }
    }

    public override void destroyControl(Panel panel) {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }
    }

    public override object getCurrentValue() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return null;
      }

      // The value is null even when the option is open, so it must not be looked up as a boolean
      // option.
      return null;
    }

    public override void setCurrentValue(object value) {

      // Any value passed in is ignored.
      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }
    }
  }
}
