/*
 * Checks whether the alarm is enabled for each threshold, and gives the parameter holding its
 * message.
 */
namespace BoardPrg4.Biz {
    public interface IIOAlarm {
        bool isAlarmEnabled( int thresholdIndex );
        Parameter getMessageParameter();
    }
}
