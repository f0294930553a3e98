/*
 * Tasks to run later on the UI thread: AddTask queues them (from any thread), and each tick of the
 * form's timer runs the queued ones in order. A tick that comes while a task runs (a task showing a
 * dialog runs the message loop) leaves the queue alone, so dialogs never nest.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BoardPrg4.UI
{
    public class AsyncTasks
    {
        private Timer locTimer;
        private Queue<KeyValuePair<AsyncTasksDelegate, object>> locTasks = new Queue<KeyValuePair<AsyncTasksDelegate, object>>();
        private bool locRunning;

        public AsyncTasks(Timer timer)
        {
            locTimer = timer;
            locTimer.Tick += timerTick;
            locTimer.Enabled = true;
        }

        public void AddTask(AsyncTasksDelegate task, object argument)
        {
            lock (locTasks)
                locTasks.Enqueue(new KeyValuePair<AsyncTasksDelegate, object>(task, argument));
        }

        public void close()
        {
            locTimer.Enabled = false;
            locTimer.Tick -= timerTick;
            lock (locTasks)
                locTasks.Clear();
        }

        private void timerTick(object sender, EventArgs e)
        {
            // the message loop of a task's dialog: the next tasks wait for it (nested dialogs leave the
            // main window disabled under Mono)
            if (locRunning)
                return;
            while (true)
            {
                KeyValuePair<AsyncTasksDelegate, object> task;
                lock (locTasks)
                {
                    if (locTasks.Count == 0)
                        return;
                    task = locTasks.Dequeue();
                }
                locRunning = true;
                try
                {
                    task.Key(task.Value);
                }
                finally
                {
                    locRunning = false;
                }
            }
        }
    }
}
