/*
 * Abstract base for one entry in a tree of settings: a display name, a message key for localized
 * text, an optional image key, a location (base element plus key) in the settings store, and a
 * list of child options. The virtual read, write and edit methods here only forward to the
 * children. Subclasses handle their own value first and then call the base to walk the subtree.
 * getValue and setValue are the only paths to the store, and both do nothing when the option has
 * no file key. After close, each guarded member logs an error and returns an empty or neutral
 * result.
 */
namespace BoardPrg4.GenericBiz {
  // Libraries

  using System.Collections.Generic;
  using System.Windows.Forms;
  using Biz;
  using Biz.Utility;
  using UI.UserControls;

  // Class

  public abstract class Option: ICloseable {

    // Protected constants

    protected const string ERR_OBJECT_CLOSED = "'Option' object already closed";
    /// <summary>
    /// Pixel spacing used by subclasses when laying out their controls on a panel.
    /// </summary>
    protected const int    MARGIN            = 4;

    // Protected attributes

    protected string                        locName;
    protected string                        locMsgKey;
    protected string                        locImageKey;
    protected SpecificSettings.BaseElements locFileBaseElement;
    /// <summary>
    /// Empty when the option is not stored; subclasses check this to choose the default for editing
    /// and to colour the control red.
    /// </summary>
    protected string                        locFileKey;
    protected List<Option>                  locSubOptions;
    /// <summary>
    /// Set by close; guarded members check it before touching the other fields, which close sets to
    /// null.
    /// </summary>
    protected bool                          locClosing;

    // Constructor

    public Option(string name, string msgKey, string imageKey, SpecificSettings.BaseElements fileBaseElement, string fileKey, List<Option> subOptions) {

      locClosing = false;

      // Name, message key and file key pass through StringUtil.notNull, while the image key is
      // kept exactly as given.
      locName             = StringUtil.notNull(name);
      locMsgKey           = StringUtil.notNull(msgKey);
      locImageKey         = imageKey;
      locFileBaseElement  = fileBaseElement;
      locFileKey          = StringUtil.notNull(fileKey);
      // A null list is replaced by an empty one, so the subtree walks below can iterate it without
      // extra checks.
      if (subOptions != null) {
        locSubOptions = subOptions;
      } else {
        locSubOptions = new List<Option>();
      }
    }

    // ICloseable methods

    public void close() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      locClosing = true;
      locName    = null;
      locFileKey = null;
      locMsgKey  = null;
      locImageKey = null;
      // Children are closed before the list is dropped, so closing a root closes its whole
      // subtree.
      if (locSubOptions != null) {
        foreach (Option option in locSubOptions) {
          option.close();
        }
        locSubOptions.Clear();
        locSubOptions = null;
      }
    }

    // Public properties

    public string name {
      get {
        if (locClosing) {
          Logger.LogError(ERR_OBJECT_CLOSED);
          return "";
        }

        return locName;
      }
    }

    public string messageKey {
      get {
        if (locClosing) {
          Logger.LogError(ERR_OBJECT_CLOSED);
          return "";
        }

        return locMsgKey;
      }
    }

    public string imageKey {
      get {
        if (locClosing) {
          Logger.LogError(ERR_OBJECT_CLOSED);
          return "";
        }

        return locImageKey;
      }
    }

    public List<Option> subOptions {
      get {
        if (locClosing) {
          Logger.LogError(ERR_OBJECT_CLOSED);
          return null;
        }

        return locSubOptions;
      }
    }

    // Protected methods

    protected string getValue(SpecificSettings settings, string defaultValue) {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return "";
      }

      if (settings == null) {
        Logger.LogError("'settings' is null");
        return "";
      }

      // An option with no file key reads as an empty string without asking the store; the default
      // is not returned in that case.
      if (!(locFileKey.Length > 0)) {
        return "";
      }

      return settings.getSetting(locFileBaseElement, locFileKey, defaultValue);
    }

    protected void setValue(SpecificSettings settings, string newValue) {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      if (settings == null) {
        Logger.LogError("'settings' is null");
        return;
      }

      if (!(locFileKey.Length > 0)) {
        return;
      }

      string v = "";

      // A null value is written as an empty string.
      if (newValue != null) {
        v = newValue;
      }

      settings.setSetting(locFileBaseElement, locFileKey, v);
    }

    // Public methods

    public virtual void readFromFile(SpecificSettings settings) {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      if (settings == null) {
        Logger.LogError("'settings' is null");
        return;
      }

      if (locSubOptions != null) {
        foreach (Option subOption in locSubOptions) {
          subOption.readFromFile(settings);
        }
      }
    }

    public virtual void writeToFile(SpecificSettings settings) {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      if (settings == null) {
        Logger.LogError("'settings' is null");
        return;
      }

      if (locSubOptions != null) {
        foreach (Option subOption in locSubOptions) {
          subOption.writeToFile(settings);
        }
      }
    }

    public virtual void initEdit() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      if (locSubOptions != null) {
        foreach (Option subOption in locSubOptions) {
          subOption.initEdit();
        }
      }
    }

    public virtual void initEditAsDefault() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      if (locSubOptions != null) {
        foreach (Option subOption in locSubOptions) {
          subOption.initEditAsDefault();
        }
      }
    }

    public virtual void confirmEdit() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      if (locSubOptions != null) {
        foreach (Option subOption in locSubOptions) {
          subOption.confirmEdit();
        }
      }
    }

    /// <summary>
    /// Subclasses add their controls to the panel and advance top by the space they use, so options
    /// stack downward in call order.
    /// </summary>
    public abstract void createControl(Languages languages, string section, Panel panel, ref int top);
    public abstract void updateControl();
    public abstract void destroyControl(Panel panel);

    /// <summary>
    /// Returns the file value boxed as its own type, not the edit value.
    /// </summary>
    public abstract object getCurrentValue();
    public abstract void setCurrentValue(object value);
  }
}
