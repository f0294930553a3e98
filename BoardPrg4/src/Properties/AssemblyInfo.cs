// Assembly attributes of BoardPrg4: Application.ProductName ("BoardPrg4") names the settings,
// language and log files; the assembly version is the program version shown in the title,
// written to .par files, checked against RequiresBoardPrgLevel and compared by the updater.
using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("BoardPrg4")]
[assembly: AssemblyDescription("Configuration tool for Priveno controller boards")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Priveno")]
[assembly: AssemblyProduct("BoardPrg4")]
[assembly: AssemblyCopyright("Copyright © Priveno")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: ComVisible(false)]

[assembly: AssemblyVersion("4.0.0.0")]
[assembly: AssemblyFileVersion("4.0.0.0")]
