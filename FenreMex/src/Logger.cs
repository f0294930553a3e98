/*
 * Formats timestamped log lines and appends them to files named after the common preference file.
 * LogError and LogStatus both go through Log, which picks the ".error" or ".log" suffix by
 * category, and only error entries get a trimmed stack trace appended. ByteArrayToHexString is a
 * separate helper that renders bytes as space-separated lowercase hex.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace FenreMex
{
    class Logger
    {
        // utility: convert byte[] to readable text
        public static string ByteArrayToHexString(byte[] array)
        {
            // Builds the text one byte at a time; for {0x0A, 0xFF} the result is "0a ff", and an
            // empty array gives an empty string.
            string message = "";
            for (int i = 0; i < array.Length; i++)
            {
                // Each byte adds two characters, so the message is only empty before the first
                // byte and a space goes between bytes, never before the first.
                if (message != "")
                {
                    message += " ";
                }
                message += array[i].ToString("x2");
            }
            return message;
        }
        /*-----------------------------------------
        * Description: Logs error messages to error file.
        * Arguments:  Message     Message to log file
        * Return:     Nothing
        *-----------------------------------------
        */
        public static void LogError(string Message)
        {
            // Category 0 sends the entry to the ".error" file and appends the caller's stack
            // trace.
            Log(Message, (byte)0);
        }

        /*-----------------------------------------
        * Description: Logs status messages to status file.
        * Arguments:	Message 	Message to log file
        * Return:		 Nothing
        *
        *-----------------------------------------
        */
        public static void LogStatus(string Message)
        {
            // Category 1 sends the entry to the ".log" file with no stack trace.
            Log(Message, (byte)1);
        }

        /*---------------------------------------------
        // Description: Logs messages to file.
        // Arguments:  Message     Message to log file.
        // Return:     Nothing
        //
        //---------------------------------------------
        */
        static void Log(string Message, byte Category)
        {
            string sB = "";
            StringBuilder sB1;
            try {
                // If the builder cannot be allocated the message is dropped without any output.
                sB1 = new StringBuilder(20000);
            }
            catch (Exception)
            {
                return;
            }

            try {
                // make a string like this: DATE TIME - MESSAGE CALLSTACK
                DateTime now = DateTime.Now;
                sB1.Append(now.ToString("dd/MM/yyyy") + " ");
                sB1.Append(now.ToString("HH:mm:ss") + ".");
                sB1.Append(now.Millisecond.ToString("000") + " - ");

                sB1.Append(Message);

                if (Category == (byte)0)
                {
                    // Frames run from innermost to outermost, and the LogError frame also contains
                    // the Log text and lies below Log's frame, so the last match is LogError's
                    // line; the kept text starts at the newline after it, with the frames of
                    // whoever called LogError. With no match, the whole trace is kept.
                    String T = Environment.StackTrace;
                    const string callReference = "FenreMex.Logger.Log";
                    int ii = T.LastIndexOf(callReference);
                    if (ii >= 0) {
                        ii = T.IndexOf(Environment.NewLine, ii);
                        if (ii >= 0) {
                            T = T.Substring(ii);
                        }
                    }
                    
                    sB1.Append(T);
                }
            }
            finally {
                sB = sB1.ToString();
                sB1 = null;
            }

            // When no preference file path is available, nothing is written.
            string fileName = SpecialFolders.GetCommonPrefFile();

            if (fileName != null) {
                if (Category == (byte)0)
                {
                    fileName += ".error";
                }
                else
                {
                    fileName += ".log";
                }

                // AppendText creates the file if it does not exist; an exception while opening is
                // not caught here and reaches the caller.
                StreamWriter log_file = File.AppendText(fileName);
                try
                {
                    log_file.WriteLine(sB);
                }
                catch (Exception)
                {
                    // A write failure reaches the caller as an ApplicationException naming the
                    // file; the finally block still closes the writer first.
                    throw new ApplicationException(
                       "Cannot write to error file '" + fileName + "'");
                }
                finally
                {
                    // Errors while closing are swallowed so they cannot hide the outcome of the
                    // write.
                    try {
                        log_file.Close();
                        log_file = null;
                    }
                    catch (Exception) {
                    }
                }

            }
        }
    }
}
