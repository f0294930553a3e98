using System;
using System.Windows.Forms;

namespace BoardPrg4.GenericBiz
{

	/// <summary> Main entry </summary>
	public static class EntryPoint
	{

		/// <summary> application start point</summary>
		[STAThread]
		static void Main(string[] args)
		{
			commandLineArguments = args;
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new BoardPrg4.UI.MainForm());
		}

		/// <summary> command line arguments</summary>
		public static string[] commandLineArguments;
	}
}
