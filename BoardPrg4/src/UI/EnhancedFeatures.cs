/*
 * Decides whether the counters feature is enabled by comparing a stored activation code with one
 * derived from a hardware identifier. The constructor first settles the identifier. It reuses the
 * value in a hidden read-only XML file while a confirm code in the settings still matches that
 * file's timestamps. Otherwise it takes a legacy value or builds one from a network adapter, then
 * rewrites the file and the confirm code. It then derives the required code, reads the stored
 * activation code, falling back to a legacy ini entry, and checks it; setCode repeats that check
 * for a newly entered code.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Xml;

using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;


namespace BoardPrg4.UI {
	public class EnhancedFeatures {
		private bool locClosing;
		private SpecificSettings locSettings;

		private string locHwId;
		private string locRequiredCode;
		private bool locCountersEnabled;
		////////////
		//// Constant
		private const string ERR_OBJECT_CLOSED = "'EnhancedFeatures' object already closed";
		private const string KEY_HWID = "HardwareID";
		private const string DEF_HWID = "missing";

		///////////////////
		//// Initialization
		public EnhancedFeatures(SpecificSettings settings) {
			locClosing = false;
			locSettings = settings;

			locHwId = "";
			locRequiredCode = "";
			locCountersEnabled = false;
			string hwId = DEF_HWID;
			string confirmPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\PRIVENO\\BoardPrg4\\BoardPrg4.hwid.xml";
			if(File.Exists(confirmPath)) {
				////////////////////////////////////////////////////////
				//// Constant hardware identifier can be taken directly.
				long ticksC = File.GetCreationTime(confirmPath).ToBinary();
				long ticksM = File.GetLastWriteTime(confirmPath).ToBinary();
				string key = (ticksC + ticksM).ToString();
				string code = locSettings.getSetting(SpecificSettings.BaseElements.Configuration, "ConfirmCode", "Missing");
				if(code.Equals(key)) {
					XmlDocument doc = new XmlDocument();
					try {
						doc.Load(confirmPath);
						hwId = Settings.getSetting(doc.DocumentElement, KEY_HWID, DEF_HWID);
					}
					catch(Exception x) {
						Logger.LogError(x.Message);
					}
				}
			}
			// Reached when the file is absent, the confirm code does not match, loading failed, or
			// no identifier other than DEF_HWID was read.
			if(hwId.Equals(DEF_HWID)) {
				//////////////////////////////////////////////////
				//// Constant hardware identifier must be created.
				////
				///////////////////////////////////////////////
				//// Read MAC of conventional programmer (Rev < 4.3).
				string filePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\PRIVENO\\BoardPrg3\\BoardPrg3.mac.ini";
				IniFileManager ifm = IniFileManager.fromFile(filePath, null, null);
				if(ifm != null) {
					IniFileSection ifs = ifm["PREFERENCES"];
					if(ifs != null) {
						IniFileEntry ifi = ifs.items["MacForP"];
						if(ifi != null) {
							hwId = ifi.item;
						}
					}
				}
				if(hwId.Equals(DEF_HWID)) {
					///////////////////////////////////
					//// Create a hardware identifier.
					hwId = createUniqueHwId();
				}
				//////////////////////////
				//// Write hardware identifier.
				if(File.Exists(confirmPath)) {
					// The previous write left the file ReadOnly and Hidden, and a read-only file
					// cannot be overwritten, so its attributes are reset first.
					File.SetAttributes(confirmPath, FileAttributes.Normal);
				}
				XmlDocument docW;
				XmlNode nodeW;
				Settings.CreateGenericDocument(confirmPath, out docW, out nodeW);
				Settings.setSetting(nodeW, KEY_HWID, hwId);
				Settings.DisposeDocument(docW, confirmPath);
				File.SetAttributes(confirmPath, FileAttributes.ReadOnly | FileAttributes.Hidden);
				//////////////////////////////////////////////
				//// Generate an (almost) unique confirm code.
				long ticksC = File.GetCreationTime(confirmPath).ToBinary();
				long ticksM = File.GetLastWriteTime(confirmPath).ToBinary();
				string key = (ticksC + ticksM).ToString();
				locSettings.setSetting(SpecificSettings.BaseElements.Configuration, "ConfirmCode", key);
			}
			locHwId = hwId;

			/////////////////////////
			//// Get required code.
			locRequiredCode = getRequiredActCode();
			/////////////////////////
			//// Read activation code.
			string actCode = locSettings.getSetting(SpecificSettings.BaseElements.Configuration, "EnhancedFeaturesCode", "Missing");
			// Only when no code is stored: a legacy LastPassword entry, if present, becomes the
			// activation code and is copied into the settings.
			if(actCode.Equals("Missing")) {
				////////////////////////////////////////////////////////////
				//// Read Code of conventional programmer for backward compatibility (Rev < 4.3).
				string filePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\PRIVENO\\BoardPrg3\\BoardPrg3.pref.ini";
				IniFileManager ifm = IniFileManager.fromFile(filePath, null, null);
				if(ifm != null) {
					IniFileSection ifs = ifm["PREFERENCES"];
					if(ifs != null && ifs.items.ContainsKey("LastPassword")) {
						IniFileEntry ifi = ifs.items["LastPassword"];
						if(ifi != null) {
							actCode = ifi.item;
							locSettings.setSetting(SpecificSettings.BaseElements.Configuration, "EnhancedFeaturesCode", actCode);
						}
					}
				}
			}
			locCountersEnabled = checkCode(actCode);
		}
		////////////
		//// Closing
		public void close() {
			if(locClosing) {
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			locClosing = true;
			locHwId = null;
			locSettings = null;
		}
		/////////////////////
		//// Access: Get only
		public bool countersEnabled {
			get {
				if(locClosing) {
					Logger.LogError(ERR_OBJECT_CLOSED);
					return false;
				}
				return locCountersEnabled;
			}
		}
		public string hwId {
			get {
				if(locClosing) {
					Logger.LogError(ERR_OBJECT_CLOSED);
					return "";
				}
				return locHwId;
			}
		}
		//////////////
		//// Utilities
		private string createUniqueHwId() {
			// Picks the first non-loopback adapter whose lower-cased name and description contain
			// neither "vpn" nor "virtual"; if none qualifies, the second loop takes the first
			// non-loopback adapter of any kind.
			NetworkInterface iface = null;
			foreach(NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces()) {
				if(nic.NetworkInterfaceType != NetworkInterfaceType.Loopback) {
					string name = nic.Name.ToLower();
					if(name.Contains("vpn") || name.Contains("virtual")) {
						continue;
					}
					string desc = nic.Description.ToLower();
					if(desc.Contains("vpn") || desc.Contains("virtual")) {
						continue;
					}
					iface = nic;
					break;
				}
			}
			if(iface == null) {
				foreach(NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces()) {
					if(nic.NetworkInterfaceType != NetworkInterfaceType.Loopback) {
						iface = nic;
						break;
					}
				}
			}
			if(iface != null) {
				// Each address byte becomes two upper-case hex digits joined by spaces, e.g. bytes
				// 0x00 and 0x1A give "00 1A"; an empty physical address yields an empty string.
				byte[] bytes = iface.GetPhysicalAddress().GetAddressBytes();
				string hwId = "";
				for(int i = 0; i < bytes.Length; i++) {
					if(i > 0) {
						hwId += " ";
					}
					hwId += bytes[i].ToString("X2");
				}
				return hwId;
			}
			// With no adapter, the tick count in hex is appended to a fixed 12-character prefix
			// and the last 12 characters are kept, giving six space-separated pairs; e.g. tick
			// count 0x12345 gives "C4 D5 E6 F1 23 45".
			int I = Environment.TickCount;
			string h = I.ToString("X");
			string x = "1A2B3C4D5E6F" + h;
			x = x.Substring(x.Length - 12, 12);
			string hwid = "";
			for(int i = 0; i < 9; i += 2) {
				hwid += x.Substring(i, 2) + " ";
			}
			hwid += x.Substring(10, 2);
			return hwid;
		}
		/// <summary>
		/// Stores the code as given, whether valid or not, and enables the counters only if it
		/// equals the required code; after close it only logs.
		/// </summary>
		public void setCode(string code) {
			if(locClosing) {
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			locSettings.setSetting(SpecificSettings.BaseElements.Configuration, "EnhancedFeaturesCode", code);
			locCountersEnabled = checkCode(code);
		}
		////////////////
		//// Code Checks
		private string getRequiredActCode() {
			// Spaces are removed and the result is left-padded with zeros to 12 hex digits. Six
			// pairs are parsed into bytes; a pair that fails to parse leaves 0, and characters
			// past the twelfth are ignored.
			string hwId = locHwId.Replace(" ", "");
			hwId = hwId.PadLeft(12, '0');
			byte[] mac = new byte[6];
			int iCounter = 0;
			for(int i = 0; i < 12; i += 2) {
				byte.TryParse(hwId.Substring(i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out mac[iCounter]);
				iCounter++;
			}
			/////////////////
			//// Calculate a simple code.
			string code = mac[5].ToString("X");
			code += mac[4].ToString("X");
			code += mac[3].ToString("X");
			string md5 = "";
			for(int i = 0; i < code.Length; i++) {
				char c = code[i];
				// Digits move up by 17 plus twice their position and letters A-F move down by 14;
				// e.g. '5' at position 0 becomes 'F', and 'E' becomes '7'.
				if(c >= '0' && c <= '9') {
					c = (char)(c + 17 + (i * 2));
				}
				else if(c >= 'A' && c <= 'F') {
					c = (char)(c - 14);
				}
				else {
					c = 'A';
				}
				md5 += c.ToString();
			}
			int length = md5.Length;
			// The loop ends with cLast as the first character plus the shortfall, and only that
			// one character is appended; e.g. bytes 05 04 03 give "543", then "FGH", and a
			// shortfall of 3 gives "FGHI".
			if(md5.Length < 6) {
				int iMax = 6 - length;
				char cLast = md5[0];
				for(int i = 0; i < iMax; i++) {
					cLast = md5[0];
					cLast = (char)(cLast + 1 + i);
				}
				md5 += cLast.ToString();
			}
			return md5;
		}
		////////////////////////////////////////////////////////////////
		//// Check of enhanced feature activation code.
		public bool checkCode(string newCode) {
			return newCode.Equals(locRequiredCode);
		}
	}
}
