/*
 * Names six data-management states, with idle as value 0, the default.
 */
namespace FenreMex
{
    public enum DataManagementStatus
    {
        idle,
        searching,
        transmit,
        waitingAnswer,
        done,
        delay,
    }
}
