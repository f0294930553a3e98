/*
 * A parameterless callback that returns a bool, for polling whether to abort.
 */
namespace BoardPrg4.Biz.Comm {
	public delegate bool checkForAbort();
}
