/*
 * Loads every "*.lang.ini" file in one folder as an IniFileManager and collects them in a closable
 * list. A missing folder or a folder with no matching files gives an empty list. Each file's
 * result is added as returned, without checking it.
 */
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;

//-------------------------------------------------------------------------------------------------
namespace BoardPrg4.Biz {
    public class CommonLanguages : ListWithClose<IniFileManager> {
        public static CommonLanguages fromFolder(string folderName, ErrorUtil errorMessages, Languages languages) {
            CommonLanguages result = new CommonLanguages();

            if(!System.IO.Directory.Exists(folderName)) {
                return result;
            }

            // Directory.GetFiles does not guarantee any file order, so the list order can vary.
            string[] ficheros = System.IO.Directory.GetFiles(folderName, "*.lang.ini");
            if(ficheros.Length == 0) {
                return result;
            }
            //Read *.lang.ini files
            foreach(string fichero in ficheros) {
                IniFileManager languageFile = IniFileManager.fromFile(fichero, errorMessages, languages);
                result.Add(languageFile);
            }
            return result;
        }
        /// <summary>
        /// Forwards to ListWithClose.close.
        /// </summary>
        public void close() {
            base.close();
        }
    }
}
