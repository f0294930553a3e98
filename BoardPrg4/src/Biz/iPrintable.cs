/*
 * Reports how many lines to print and the lines for each index.
 */
namespace BoardPrg4.Biz {
    public interface iPrintable {
     
        int getNumberOfRequiredLines();
        string[] getRequiredLines(int index);

    }
}
