/*
 * Appends one time-stamped line per message to a file in the common preferences folder, using the
 * suffix ".error" for errors and ".log" for status messages. LogError and LogStatus both call Log,
 * which builds the text, asks SpecialFolders for the base file path and appends to it. Error
 * entries also carry the current call stack.
 */
using System;
using System.IO;
using System.Text;

namespace FenreMex
{
	class Logger
	{
		static public void LogError(string message)
		{
			Log(message, (byte)0);
		}
		//
		static public void LogStatus(string message)
		{
			Log(message, (byte)1);
		}
		//
		static private void Log(string message, byte category)
		{
			string msg = "";
			StringBuilder s;
			try
			{
				s = new StringBuilder(20000);
			}
			catch (Exception)
			{
				return;
			}
			string filename;
			try
			{
				DateTime now = DateTime.Now;
				s.Append(now.ToShortDateString() + " ");
				s.Append(now.ToLongTimeString() + ".");
				// The milliseconds are padded to three digits, so 7 becomes "007".
				s.Append(now.Millisecond.ToString("000") + " - ");
				s.Append(message);
				if (category == 0)
				{ // Only for error logging, for status logging the post mortem info isn't interesting.
					string st = Environment.StackTrace;
					// Searching from the last frame of Log and cutting at the next line break
					// makes the trace start at the caller's frame. If no match is found, the whole
					// trace is kept.
					int c = st.LastIndexOf("FenreMex.Logger.Log");
					if (c >= 0)
					{
						c = st.IndexOf("\r\n", c);
						if (c >= 0)
						{
							st = st.Substring(c);
						}
					}
					s.Append(st);
				}
			}
			finally
			{
				msg = s.ToString();
				s = null;
			}
			filename = SpecialFolders.GetCommonPrefFile();
			if (filename != null)
			{
				if (category == 0)
				{
					filename += ".error";
				}
				else
				{
					filename += ".log";
				}
				StreamWriter f = File.AppendText(filename);
				try
				{
					f.WriteLine(msg);
					f.Flush();
				}
				catch (Exception)
				{
					// Any write failure is replaced by an exception that names the file. The
					// finally block still closes the writer.
					throw new ApplicationException("Cannot write to error file '" + filename + "'");
				}
				finally
				{
					try
					{
						f.Close();
					}
					catch (Exception)
					{
					}
					f = null;
				}
			}
		}
	}
}
