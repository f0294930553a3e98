/*
 * Top-level list of option trees that passes each read, write and edit call to every root option,
 * and each root then walks its own children. It also finds an option by name with a depth-first
 * search over the trees, returning the first match. getBooleanOption reads a named option's
 * current value as a bool, falling back to a given default when no option has that name.
 */
namespace BoardPrg4.GenericBiz {
  // Libraries

  using System;
  using System.Collections.Generic;
  using Biz;

  // Class

  public class Options: List<Option>, ICloseable {

    // Protected constants

    protected const string ERR_OBJECT_CLOSED = "'Options' object already closed";

    // Protected attributes

    protected bool locClosing;

    // Constructor

    public Options(): base() {

      locClosing = false;
    }

    // ICloseable methods

    public void close() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      locClosing = true;

      foreach (Option option in this) {
        option.close();
      }

      // Options are closed first and then removed, leaving an empty list.
      this.Clear();
    }

    // Public methods

    public void readFromFile(SpecificSettings settings) {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      if (settings == null) {
        Logger.LogError("'settings' is null");
        return;
      }

      foreach (Option option in this) {
        option.readFromFile(settings);
      }
    }

    public void writeToFile(SpecificSettings settings) {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      if (settings == null) {
        Logger.LogError("'settings' is null");
        return;
      }

      foreach (Option option in this) {
        option.writeToFile(settings);
      }
    }

    public void initEditAsDefault() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      foreach (Option option in this) {
        option.initEditAsDefault();
      }
    }

    public void initEdit() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      foreach (Option option in this) {
        option.initEdit();
      }
    }

    public void confirmEdit() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      foreach (Option option in this) {
        option.confirmEdit();
      }
    }

    /// <summary>
    /// Roots are searched in list order, each subtree fully before the next root, so a duplicate
    /// name resolves to the first one met in that order.
    /// </summary>
    public Option getByName(string name) {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return null;
      }

      foreach (Option option in this) {
        Option o = getByName(name, option);
        if (o != null) {
          return o;
        }
      }

      return null;
    }

    public bool getBooleanOption(string name, bool defaultValue) {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return defaultValue;
      }

      bool result = defaultValue;

      Option option = getByName(name);

      if (option != null) {
        // Precondition: the named option must return a boxed bool, as BoolOption does; any other
        // value fails this cast.
        result = (bool)option.getCurrentValue();
      }

      return result;
    }

    // Private methods

    private Option getByName(string name, Option option) {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return null;
      }

      if (option == null) {
        Logger.LogError("'Option' is null");
        return null;
      }

      // Names are compared with exact, case-sensitive string equality.
      if (option.name.Equals(name)) {
        return option;
      }

      // Depth-first: a node is checked before any of its children.
      foreach (Option option2 in option.subOptions) {
        Option o = getByName(name, option2);
        if (o != null) {
          return o;
        }
      }

      return null;
    }
  }
}
