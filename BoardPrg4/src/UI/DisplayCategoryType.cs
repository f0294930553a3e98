/*
 * Top-level display area: none, configuration, or counters.
 */
using BoardPrg4.Biz.Comm;

namespace BoardPrg4.UI {
    public enum DisplayCategoryType { NONE, CONFIG,COUNTERS };

}
