/*
 * Hook for language changes, receiving the file manager, the languages and the error messages.
 */
using BoardPrg4.Biz.Comm;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz {

	public interface Ilocalized {
        void onLanguageChange(BrdFileManager brdFileManager, Languages languages, ErrorUtil errorMessages);
    }
}
