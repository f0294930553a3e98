/*
 * Ways update files are named or versioned, numbered 0 to 3.
 */
namespace BoardPrg4.GenericBiz {
	public enum UpdateFileType { setupFiles = 0, filesWithVersionInside = 1, filesWithoutVersion = 2, filesWithCurrentVersionInTheName = 3 };
}
