/*
 * Builds the path CommonApplicationData\COMPANY\PRODUCT and creates that folder if it is missing.
 * It also builds the preferences file base path inside it. Each failing step is logged through
 * Logger.LogError and yields an empty string instead of an exception.
 */
using System;
using System.IO;

namespace FenreMex
{
	class SpecialFolders
	{
		static private string COMPANY = "Priveno";
		static private string PRODUCT = "TalteZa";

		static public string GetCommonPrefFolder()
		{
			string folder = "";
			try
			{
				folder = Path.Combine(
					Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
					COMPANY);
			}
			catch (Exception e)
			{
				Logger.LogError(e.Message);
				return "";
			}
			try
			{
				folder = Path.Combine(folder, PRODUCT);
			}
			catch (Exception e)
			{
				Logger.LogError(e.Message);
				return "";
			}
			if (!Directory.Exists(folder))
			{
				try
				{
					Directory.CreateDirectory(folder);
				}
				catch (Exception e)
				{
					Logger.LogError(e.Message);
					return "";
				}
			}
			return folder;
		}
		/// <summary>
		/// PRODUCT is appended again, so the base path ends in PRODUCT\PRODUCT, and the caller adds
		/// the extension.
		/// </summary>
		static public string GetCommonPrefFile()
		{
			string file;
			file = GetCommonPrefFolder();
			// An empty folder result is passed straight back, so an empty string is the single
			// failure signal.
			if (file == "")
			{
				return file;
			}
			try
			{
				file = Path.Combine(file, PRODUCT);
			}
			catch (Exception e)
			{
				Logger.LogError(e.Message);
				return "";
			}
			return file;
		}
	}
}
