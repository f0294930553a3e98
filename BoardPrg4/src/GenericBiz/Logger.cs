using System;
using System.IO;
using System.Text;

namespace BoardPrg4.GenericBiz
{

	/// <summary> General logger </summary>
	public class Logger
	{

		/// <summary> static class constructor</summary>
		static Logger()
		{
			locSomethingAdded = false;
		}

		/// <summary> true is something was logged from the creation </summary>
		public static bool somethingAdded
		{
			get
			{
				return (locSomethingAdded);
			}
		}

		/// <summary> log an error </summary>
		public static void LogError(string message)
		{
			Log(message, 0);
		}

		/// <summary> Log an exception </summary>
		public static void LogException(Exception ex)
		{
			string message;

			message = ex.Message;
			if (ex.InnerException != null)
			{
				message += ex.InnerException.Message;
			}
			Log(message, 0);
		}

		/// <summary> log a status </summary>
		public static void LogStatus(string message)
		{
			Log(message, 1);
		}

		/// <summary> log a message in the defined file type </summary>
		private static void Log(string message, int category)
		{
			string messageToLog = "";
			string startFolder;
			StreamWriter svFileWriter = null;

			if (category == 2)
			{
				// SQL debug not executed
				return;
			}

			StringBuilder theBuilder = new StringBuilder(20000);
			try
			{
				// make output
				if (category != 2)
					theBuilder.Append("\r\n");
				DateTime now = DateTime.Now;
				theBuilder.Append(now.ToShortDateString() + " ");
				theBuilder.Append(now.ToLongTimeString() + " - ");
				if (category == 2)
					theBuilder.Append(now.Millisecond + " - ");
				theBuilder.Append(message);
				if (category == 0)
				{
					// StackTrace
					string theStackTrace = Environment.StackTrace;
					int pos = theStackTrace.LastIndexOf(typeof(Logger).FullName + ".Log");
					if (pos >= 0)
					{
						pos = theStackTrace.IndexOf(Environment.NewLine, pos);
						if (pos >= 0)
							theStackTrace = theStackTrace.Substring(pos);
					}
					theBuilder.Append(theStackTrace);
				}
			}
			finally
			{
				messageToLog = theBuilder.ToString();
				theBuilder = null;
			}

			// standard output path
			startFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Priveno");
			startFolder = System.IO.Path.Combine(startFolder, System.Windows.Forms.Application.ProductName);
			if (!Directory.Exists(startFolder))
			{
				try
				{
					Directory.CreateDirectory(startFolder);
				}
				catch (Exception)
				{
					return;
				}
			}
			// specific output file
			startFolder = System.IO.Path.Combine(startFolder, System.IO.Path.GetFileName(System.Windows.Forms.Application.ExecutablePath));
			switch (category)
			{
				case 0:
					startFolder += ".error";
					break;
				case 1:
					startFolder += ".log";
					break;
				default:
					startFolder += ".SqlLog";
					break;
			}

			// send log
			try
			{
				svFileWriter = System.IO.File.AppendText(startFolder);
				try
				{
					svFileWriter.WriteLine(messageToLog);
				}
				catch (Exception)
				{
					throw (new ApplicationException("Cannot write to error file '" + startFolder + "'"));
				}
				finally
				{
					svFileWriter.Close();
					svFileWriter = null;
				}
			}
			catch (Exception)
			{ }

			// all right
			locSomethingAdded = true;
		}

		/// <summary> Convert a byte array in Hex values </summary>
		public static string BinToHex(byte[] theBin)
		{
			StringBuilder theStr = new StringBuilder(theBin.Length * 3);

			foreach (byte b in theBin)
			{
				theStr.Append(" ");
				theStr.Append(b.ToString("X2"));
			}
			return theStr.ToString();
		}

		/// <summary> true if something was added</summary>
		public static bool locSomethingAdded;
	}
}
