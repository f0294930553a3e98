using System;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using BoardPrg4.Biz.Utility;

namespace BoardPrg4.GenericBiz
{
	/// <summary> Utility class to manage settings application </summary>
	public class Settings: IDisposable
	{

		/// <summary> Settings object for all application users </summary>
		protected XmlDocument allUsersSettingsDocument;
		/// <summary> Settings file for all application users </summary>
		protected string allUsersFileName;
		/// <summary> Settings document root node for all application users </summary>
		protected XmlNode allUsersRootNode;

		/// <summary> Settings object for current application user </summary>
		protected XmlDocument currentUserSettingsDocument;
		/// <summary> Settings file for current application user </summary>
		protected string currentUserFileName;
		/// <summary> Settings document root node for current application user </summary>
		protected XmlNode currentUserRootNode;

		/// <summary> Constant value referring settings' node tag  </summary>
		protected const string SETTING_ELEMENT = "Settings";

		/// <summary> Constant value referring separator in list of treeview positions and size   </summary>
		private const string TREEVIEW_SEP = ";";

		/// <summary> Constructor </summary>
		public Settings(string productName) 
		{
			//create the application's standard document
			CreateApplicationDocument(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), productName, out currentUserFileName, out currentUserSettingsDocument, out currentUserRootNode);
			//create the application's configuration common
			CreateApplicationDocument(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), productName, out allUsersFileName, out allUsersSettingsDocument, out allUsersRootNode);
		}

		/// <summary> Implementing IDisposable </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary> Implementing IDisposable </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				DisposeDocument(currentUserSettingsDocument, currentUserFileName);
				DisposeDocument(allUsersSettingsDocument, allUsersFileName);
			}
		}

		/// <summary> Build a setting document of the application </summary>
		public static void CreateApplicationDocument(string basePath, string productName, out string filename, out XmlDocument document, out XmlNode rootNode)
		{
			//get the appropriate working document
			//the document is stored inner the passed base directory
			basePath = basePath + "\\PRIVENO";
			if (!Directory.Exists(basePath))
			{
				Directory.CreateDirectory(basePath);
			}
			basePath = basePath + "\\" + productName;
			if (!Directory.Exists(basePath))
			{
				Directory.CreateDirectory(basePath);
			}
			basePath = basePath + "\\" + productName + ".pref.xml";
			filename = basePath;
			CreateGenericDocument(filename, out document, out rootNode);
		}

		/// <summary> Create a generic basic settings document  </summary>
		public static void CreateGenericDocument(string filename,  out XmlDocument document, out XmlNode rootNode)
		{
			//load or create a document
			document = new XmlDocument();
			bool createNew = false;
			if (!File.Exists(filename))
			{
				createNew = true;
			}
			else
			{
				try
				{
					document.Load(filename);
				}
				catch (Exception)
				{
					createNew = true;
				}
			}
			//document not exists, create a new one
			if (createNew)
			{
				//first create the appropriate document definition
				XmlDeclaration newNode = document.CreateXmlDeclaration("1.0", "UTF-8", null);
				XmlNode root = document.DocumentElement;
				document.InsertBefore(newNode, root);
				XmlElement myNode = document.CreateElement(string.Empty, SETTING_ELEMENT, string.Empty);
				document.AppendChild(myNode);
			}
			//document exists and is loaded, get the useful nodes
			rootNode = document.SelectSingleNode("//" + SETTING_ELEMENT);

		}

		/// <summary> dispose settings document of the application </summary>
		public static void DisposeDocument(XmlDocument document, string fileName)
		{
			//free document
			if (document != null)
			{
				try
				{
					document.Save(fileName);
				}
				catch (Exception e)
				{
					Logger.LogError(e.Message);
				}
			}
			document = null;
		}

		/// <summary> Function gets the setting for the couple (base node, key) if exists, returns the default value and set it in document node </summary>
		public static string getSetting(XmlNode baseNode, string key, string defaultValue)
		{
			string res = null;
			XmlNode node = null;

			try
			{
				node = baseNode.SelectSingleNode(key);
			}
			catch (Exception e)
			{
				Logger.LogError(e.Message);
			}
			if (node == null)
			{
				//allocate a new node
				XmlElement newNode = baseNode.OwnerDocument.CreateElement(string.Empty, key, string.Empty);
				newNode.InnerText = defaultValue;
				baseNode.AppendChild(newNode);
				node = newNode;
			}
			if (node != null)
			{
				res = node.InnerText;
			}
			return (res);
		}

		/// <summary> Function sets the setting for the couple (base node, key) </summary>
		public static void setSetting(XmlNode baseNode, string key, string value)
		{
			XmlNode node = null;

			try
			{
				node = baseNode.SelectSingleNode(key);
			}
			catch (Exception e)
			{
				Logger.LogError(e.Message);
			}
			if (node == null)
			{
				//allocate a new node
				XmlElement newNode = baseNode.OwnerDocument.CreateElement(String.Empty, key, String.Empty);
				newNode.InnerText = value;
				baseNode.AppendChild(newNode);
				node = newNode;
			}
			if (node != null)
			{
				node.InnerText = value;
			}
		}

		/// <summary> Function saves the configuration for the passed form  </summary>
		protected virtual void saveWindowsInfos(XmlNode baseNode, Form form)
		{
			//save position infos
			Rectangle formBounds;

			string stateSetting = form.WindowState.ToString();
			setSetting(baseNode, form.Name + ".state", stateSetting);

			formBounds = form.Bounds;
			//save np form
			if (form.WindowState != FormWindowState.Normal)
				formBounds = form.RestoreBounds;
			string posSetting = formBounds.Location.X.ToString() + "," + formBounds.Location.Y.ToString();
			setSetting(baseNode, form.Name + ".pos", posSetting);

			string sizeSetting = formBounds.Size.Width.ToString() + "," + formBounds.Size.Height.ToString();
			setSetting(baseNode, form.Name + ".size", sizeSetting);
		}

		/// <summary> Function loads the configuration to the passed form. Form must be sizable otherwise dimensions are not loaded  </summary>
		protected virtual void loadWindowsInfos(XmlNode baseNode, Form form)
		{
			//read parameters
			int newWidth = form.Size.Width;
			int newHeight = form.Size.Height;
			int newXPos = 0;
			int newYPos = 0;
			string defaultSetting;
			string formState;
			string[] formSizes;

			//load size
			defaultSetting = form.Size.Width.ToString() + "," + form.Size.Height.ToString();
			if (form.FormBorderStyle == FormBorderStyle.Sizable)
			{
				formState = getSetting(baseNode, form.Name + ".size", defaultSetting);
			}
			else
			{
				formState = defaultSetting;
			}

			formSizes = formState.Split(new char[] { ',' });
			if (formSizes.Length >= 2)
			{
				try
				{
					newWidth = Convert.ToInt32(formSizes[0]);
				}
				catch (Exception e)
				{
					Logger.LogError(e.Message);
				}
				try
				{
					newHeight = Convert.ToInt32(formSizes[1]);
				}
				catch (Exception e)
				{
					Logger.LogError(e.Message);
				}
			}
			//load position
			int xpos = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - newWidth) / 2;
			int ypos = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - newHeight) / 2;
			defaultSetting = xpos.ToString() + "," + ypos.ToString();
			formState = getSetting(baseNode, form.Name + ".pos", defaultSetting);
			formSizes = formState.Split(new char[] { ',' });
			if (formSizes.Length >= 2)
			{
				try
				{
					newXPos = Convert.ToInt32(formSizes[0]);
				}
				catch (Exception e)
				{
					Logger.LogError(e.Message);
				}
				try
				{
					newYPos = Convert.ToInt32(formSizes[1]);
				}
				catch (Exception e)
				{
					Logger.LogError(e.Message);
				}
			}
			//set infos
			Rectangle rectangle = new Rectangle(newXPos, newYPos, newWidth, newHeight);
			form.Bounds = rectangle;
			//get the last form state if available
			defaultSetting = form.WindowState.ToString();
			formState = getSetting(baseNode, form.Name + ".state", defaultSetting);
			if (formState.Equals(FormWindowState.Minimized.ToString()))
			{
				form.WindowState = FormWindowState.Minimized;
			}
			else if (formState.Equals(FormWindowState.Maximized.ToString()))
			{
				form.WindowState = FormWindowState.Maximized;
			}
			else
			{
				form.WindowState = FormWindowState.Normal;
			}
		}

		/// <summary> Function loads the SplitContainer pos for the passed key  </summary>
		protected virtual void loadSplitContainerPos(XmlNode baseNode, SplitContainer splitContainer, string baseKey)
		{
			//read parameters
			string storageKey; ;
			int newSplitterDistance = splitContainer.SplitterDistance;
			string defaultSetting;
			string splitSetting;

			storageKey = splitContainer.Name + ".pos";
			if (baseKey != null)
			{
				storageKey = baseKey + "." + storageKey;
			}
			defaultSetting = splitContainer.SplitterDistance.ToString();
			splitSetting = getSetting(baseNode, storageKey, defaultSetting);
			try
			{
				newSplitterDistance = Convert.ToInt32(splitSetting);
			}
			catch (Exception e)
			{
				Logger.LogError(e.Message);
			}
			splitContainer.SplitterDistance = newSplitterDistance;
		}

		/// <summary> Function saves the SplitContainer pos for the passed key </summary>
		protected virtual void saveSplitContainerPos(XmlNode baseNode, SplitContainer splitContainer, string baseKey)
		{
			//save position infos
			string storageKey;

			storageKey = splitContainer.Name + ".pos";
			if (baseKey != null)
			{
				storageKey = baseKey + "." + storageKey;
			}
			string splitterDisatnce = splitContainer.SplitterDistance.ToString();
			setSetting(baseNode, storageKey, splitterDisatnce);
		}

		/// <summary> Function loads the TreeView infos for the passed key  </summary>
		protected virtual void loadTreeViewInfos(XmlNode baseNode, TreeView treeView, string baseKey)
		{
			//read parameters
			string storageKey;
			string defaultSetting;
			string treeViewSetting;

			storageKey = treeView.Name + ".pos";
			if (baseKey != null)
			{
				storageKey = baseKey + "." + storageKey;
			}
			defaultSetting = FormsUtil.getTreeViewInfos(treeView);
			treeViewSetting = getSetting(baseNode, storageKey, defaultSetting.ToString());
			FormsUtil.setTreeViewInfos(treeView, treeViewSetting);
		}

		/// <summary> Function saves the TreeView infos for the passed key  </summary>
		protected virtual void saveTreeViewExpanded(XmlNode baseNode, TreeView treeView, string baseKey)
		{
			//save position infos
			string storageKey;

			storageKey = treeView.Name + ".pos";
			if (baseKey != null)
			{
				storageKey = baseKey + "." + storageKey;
			}
			string treeViewSetting = FormsUtil.getTreeViewInfos(treeView);
			setSetting(baseNode, storageKey, treeViewSetting);
		}

		/// <summary> Function loads the DataGridView column widths for the passed key  </summary>
		protected virtual void loadDataGridViewColWidths(XmlNode baseNode, DataGridView dataGridView, string baseKey)
		{
			//read parameters
			string storageKey;
			string defaultSetting;
			string gridViewSetting;

			storageKey = dataGridView.Name + ".pos";
			if (baseKey != null)
			{
				storageKey = baseKey + "." + storageKey;
			}
			defaultSetting = FormsUtil.getDataGridViewInfos(dataGridView);
			gridViewSetting = getSetting(baseNode, storageKey, defaultSetting);
			FormsUtil.setDataGridViewInfos(dataGridView, gridViewSetting);
		}

		/// <summary> Function saves the DataGridView column widths for the passed key  </summary>
		protected virtual void saveDataGridViewColWidths(XmlNode baseNode, DataGridView dataGridView, string baseKey)
		{
			//save position infos
			string storageKey;

			storageKey = dataGridView.Name + ".pos";
			if (baseKey != null)
			{
				storageKey = baseKey + "." + storageKey;
			}
			string gridViewSetting = FormsUtil.getDataGridViewInfos(dataGridView);
			setSetting(baseNode, storageKey, gridViewSetting);
		}
	}
}
