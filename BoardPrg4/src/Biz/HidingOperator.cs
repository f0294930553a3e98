/*
 * Names six comparisons and three logical operators as HidingOperator values.
 */
namespace BoardPrg4.Biz {
    public enum HidingOperator { Equal, Different, Greater, GreaterOrEqual, Lower, LowerOrEqual, And, Or, Xor }
}
