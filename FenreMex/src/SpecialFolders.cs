/*
 * Builds the path of a shared preferences folder under the common application data folder,
 * creating the folder if it is missing, and a preferences file path inside it. Every failure is
 * logged and reported as an empty string, which GetCommonPrefFile passes on.
 */
using System;
using System.IO;

namespace FenreMex
{
    class SpecialFolders
    {
        // these define a "%commonprocdata%" variable
        static string COMPANY = "Priveno";
        static string PRODUCT = "FenreMex";

        //
        // return a folder for common preferences and logs, if not exixts, try to
        // create the folder
        //
        public static string GetCommonPrefFolder()
        {
            string theFolder = "";
            try
            {
                // CommonApplicationData is shared by all users of the machine, so files placed
                // here are common to them.
                theFolder = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), COMPANY);
            }
            catch (Exception e)
            {
                Logger.LogError(e.Message);
                return (theFolder = "");
            }
            try
            {
                theFolder = Path.Combine(theFolder, PRODUCT);
            }
            catch (Exception e)
            {
                Logger.LogError(e.Message);
                return (theFolder = "");
            }


            // CreateDirectory also creates the missing parent folder, so neither level has to
            // exist beforehand.
            if (!Directory.Exists(theFolder))
            {
                try
                {
                    Directory.CreateDirectory(theFolder);
                }
                catch (Exception e)
                {
                    Logger.LogError(e.Message);
                    return ("");
                }
            }

            return theFolder;
        }

        //
        // return a commin file for preferences
        //
        public static string GetCommonPrefFile()
        {
            // An empty folder path means the lookup failed, and it is returned as it is.
            string theFile = GetCommonPrefFolder();
            if (theFile == "") {
                return theFile;
            }

            try {
                // The file takes the same PRODUCT name as the folder, so the path ends in that
                // name twice.
                theFile = Path.Combine(theFile, PRODUCT);
            } catch (Exception e) {
                Logger.LogError(e.Message);
                return (theFile = "");
            }

            return theFile;

        }


    }
}
