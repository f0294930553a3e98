/*
 * Builds per-application folder and file paths under the machine-wide application data folder,
 * using a company name and an application name. commonFolder joins the two names below that folder
 * and creates the directory if it is missing. preferencesFile adds the application name once more
 * inside that folder. Any failure is logged and reported as an empty string.
 */
namespace BoardPrg4.GenericBiz {
  // Libraries

  using System;
  using System.IO;
  using Biz;

  // Class

  public class SpecialFolders: ICloseable {

    // Private constants

    private const string ERR_OBJECT_CLOSED = "'SpecialFolders' object already closed";

    // Private attributes

    private bool                   locClosing;

    private string                 locCompany;
    private string                 locApplication;

    // Constructor

    public SpecialFolders(string company, string application) {

      locClosing = false;

      locCompany = company;
      locApplication = application;
    }

    // ICloseable methods

    public void close() {

      if (locClosing) {
        Logger.LogError(ERR_OBJECT_CLOSED);
        return;
      }

      locClosing = true;

      locCompany = null;
      locApplication = null;
    }

    // Public properties

    public string company {
      get {
        if (locClosing) {
          Logger.LogError(ERR_OBJECT_CLOSED);
          return "";
        }

        return locCompany;
      }
    }

    public string application {
      get {
        if (locClosing) {
          Logger.LogError(ERR_OBJECT_CLOSED);
          return "";
        }

        return locApplication;
      }
    }

    public string commonFolder {
      get {
        if (locClosing) {
          Logger.LogError(ERR_OBJECT_CLOSED);
          return "";
        }

        string result = "";

        try {
          // For example, company "CompanyName" and application "AppName" give <common application
          // data>\CompanyName\AppName.
          result = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), locCompany);
        } catch (Exception e) {
          Logger.LogError(e.Message);
          return "";
        }

        try {
          result = Path.Combine(result, locApplication);
        } catch (Exception e) {
          Logger.LogError(e.Message);
          return "";
        }

        // Reading this property creates the directory on first use, so a getter has a side effect
        // on the file system.
        if (!Directory.Exists(result)) {
          try {
            Directory.CreateDirectory(result);
          } catch (Exception e2) {
            Logger.LogError(e2.Message);
            return "";
          }
        }

        return result;
      }
    }

    public string preferencesFile {
      get {
        if (locClosing) {
          Logger.LogError(ERR_OBJECT_CLOSED);
          return "";
        }

        string result = commonFolder;

        // An empty folder path means an earlier step failed, and it is passed on unchanged.
        if (result == "") {
          return result;
        }

        try {
          // The file name is the application name itself with no extension, for example
          // ...\CompanyName\AppName\AppName.
          result = Path.Combine(result, locApplication);
        } catch (Exception e) {
          Logger.LogError(e.Message);
          return "";
        }

        return result;
      }
    }
  }
}
