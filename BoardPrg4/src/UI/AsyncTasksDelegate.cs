/*
 * Declares the UI command codes, a delegate that takes one untyped argument for asynchronous
 * tasks, and a progress callback with its three actions.
 */
using BoardPrg4.Biz;
using BoardPrg4.Biz.Comm;
using BoardPrg4.GenericBiz;
using System.Windows.Forms;

namespace BoardPrg4.UI {
    /// <summary>
    /// Members are numbered implicitly from NOP at zero, so reordering them changes every later
    /// value.
    /// </summary>
    public enum UICommandType {
        NOP,
        SELECT_LANGUAGE,
        HIDE_ALL,
        SELECT_DEVICE,
        SHOW_CONFIG,
        SHOW_CONFIG_PARAMS,
        SHOW_CONFIG_IOs,
        SHOW_CONFIG_ALTCONF,
        SHOW_CONFIG_TIMERS,
        SHOW_CONFIG_CALENDARS,
        SHOW_CONFIG_LOGS,
        SHOW_CONFIG_PLC,
        SHOW_COUNTERS,
        INIT_DEF,
        INIT_MIN,
        INIT_MAX,
        INIT_RND,
        LOAD_FILE,
        SAVE_FILE,
        COPY_EDIT_TO_DEVICE,
        CONNECT,
        DISCONNECT,
        ABORT_COMM,
        READ_FROM_DEVICE,
        WRITE_TO_DEVICE,
        SYNC_CLOCK,
        CLOSE,
        CLEAR_CHOICES,
        MULTI_NEW_PROJECT,
        CONNECT_READ_AND_COPY,
        CONNECT_AND_WRITE,
    }

    public delegate void AsyncTasksDelegate(object argument);
    /// <summary>
    /// Takes an action, a message key, and a min-max range with the current value, such as min 0,
    /// max 10 and value 5 for halfway; IDataReadWrite methods receive one of these.
    /// </summary>
    public delegate bool ProgressDelegate(ProgressAction action, string messageKey, int min, int max, int value);

    public enum ProgressAction { show, update, hide }

}
