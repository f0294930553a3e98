using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace BoardPrg4.GenericBiz
{
	/// <summary> Utility class to manage all messages of application </summary>
	public class Languages: IDisposable
	{

		/// <summary> Object refers to full xml document containing all messages </summary>
		private XmlDocument languagesDocument;

		/// <summary> Object refers to messages root node </summary>
		private XmlNode rootNode;

		/// <summary> Object refers all found languages </summary>
		private List<string> languages;

		/// <summary> Object indicates selected language </summary>
		private int selectedLanguage;

		/// <summary> Object refers current selected language name </summary>
		private string selectedLanguageName;

		/// <summary> Constant value referring messages root node tag  </summary>
		private const string ROOT_ELEMENT = "Messages";

		/// <summary> Constant value referring languages names root node tag  </summary>
		private const string CHECK_NODE = "CheckNode";

		/// <summary> Constant value referring form title tag  </summary>
		private const string FORM_TITLE_NODE = "Title";

		/// <summary> Constructor </summary>
		public Languages (string productName)
		{
			XmlNode languagesNode;
			string filepath;

			//get the appropriate working document
			//the document is stored inner the common application data directory
			languagesDocument = new XmlDocument();
			filepath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			filepath += "\\PRIVENO";
			if (!Directory.Exists(filepath))
			{
				Directory.CreateDirectory(filepath);
			}
			filepath = filepath + "\\" + productName;
			if (!Directory.Exists(filepath))
			{
				Directory.CreateDirectory(filepath);
			}
			filepath = filepath + "\\" + productName + ".lang.xml";
			//try to load the document
			try
			{
				languagesDocument.Load(filepath);
			}
			catch (Exception)
			{
				//if it fails, builds a minimal document
				XmlDeclaration newNode = languagesDocument.CreateXmlDeclaration("1.0", "UTF-8", null);
				XmlNode root = languagesDocument.DocumentElement;
				languagesDocument.InsertBefore(newNode, root);
				XmlNode myNode = languagesDocument.CreateElement(string.Empty, ROOT_ELEMENT, string.Empty);
				languagesDocument.AppendChild(myNode);
			}

			//get the useful nodes
			rootNode = languagesDocument.SelectSingleNode("//" + ROOT_ELEMENT);

			//look for the languages
			languages = new List<string>();
			languagesNode = rootNode.SelectSingleNode(CHECK_NODE);
			if (languagesNode != null)
			{
				for (int i = 0; i < languagesNode.Attributes.Count; i++)
				{
					languages.Add(languagesNode.Attributes[i].Name);
				}
			}
			selectLanguage(0);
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
				if (languages != null)
				{
					languages.Clear();
					languages = null;

				}
				languagesDocument = null;
			}
		}

		/// <summary> Function return the number of found languages </summary>
		public int getNumberOfLanguages()
		{
			int res = 0;
			if (languages != null)
			{
				res = languages.Count;
			}
			return res;
		}

		/// <summary> Function return the language name corresponding to passed index. "" if not found </summary>
		public string getLanguageName(int index)
		{
			string res = "";
			//verify index value validity
			if (languages != null)
			{
				if (index >= 0 && index < languages.Count)
				{
					res = languages[index];
				}
			}
			return res;
		}

		/// <summary> Function selects language corresponding passed index if it exists, selects the first one otherwise </summary>
		public void selectLanguage(int index)
		{
			// select default language
			selectedLanguage = index;
			if (selectedLanguage >= getNumberOfLanguages())
			{
				selectedLanguage = 0;
			}
			if (selectedLanguage < 0)
			{
				selectedLanguage = 0;
			}
			if (getNumberOfLanguages() == 0)
			{
				selectedLanguageName = "";
			}
			else
			{
				selectedLanguageName = getLanguageName(selectedLanguage);
			}
		}

		/// <summary> Function return index of current selected language </summary>
		public int getSelectedLanguage()
		{
			return selectedLanguage;
		}

		/// <summary> Function return name of current selected language </summary>
		public string getSelectedLanguageName()
		{
			return selectedLanguageName;
		}

		/// <summary> Function returns message referring given form's section and the massage's key, "" if not found </summary>
		public string getMessage(string section, string key)
		{
			string res = "";
			XmlNode sectionNode = null;

			try
			{
				sectionNode = rootNode.SelectSingleNode(section);
			}
			catch (Exception) { }

			if (sectionNode != null)
			{
				XmlNode messageNode = null;
				try { messageNode = sectionNode.SelectSingleNode(key); } catch (Exception) { };
				if (messageNode != null)
				{
					messageNode = messageNode.Attributes.Item(selectedLanguage);
					if (messageNode != null)
					{
						if (messageNode.InnerText != null)
						{
							res = messageNode.InnerText;
						}
					}
				}
			}

			return (res);
		}

		/// <summary> Function loads form (its title) and all controls texts  </summary>
		public void loadFormAndControlTexts(Form form)
		{
			try
			{
				//load title
				string title = getMessage(form.Name, FORM_TITLE_NODE);
				if (!"".Equals(title))
				{
					form.Text = title;
				}

				//load other texts
				loadControlsTexts(form.Name, "", form.Controls);
			}
			catch (Exception e)
			{
				Logger.LogError(e.Message);
			}
		}

		/// <summary> Function loads passed control collection texts, validating their controls belonging to passed form  </summary>
		public void loadControlsTexts(string formName, string parentName, Control.ControlCollection controls)
		{
			if (controls == null)
				return;

			if (controls.Count == 0)
				return;

			foreach (Control subControl in controls)
			{
				loadControlText(formName, parentName, subControl);
			}
		}

		/// <summary> Function loads passed control texts, validating that it belongs to passed form  </summary>
		public void loadControlText(string formName, string parentName, Control control)
		{
			loadControlText(formName, parentName, control.Name, control);
		}

		/// <summary> Function loads passed control texts, validating that it belongs to passed form  </summary>
		public void loadControlText(string formName, string parentName, string controlName, Control control)
		{
			string subControlName;
			string text;

			if (control == null)
				return;

			// build key
			try
			{
				subControlName = parentName;
				if (!subControlName.Equals(""))
				{
					subControlName += ".";
				}
				subControlName += controlName;

				//load control description
				text = getMessage(formName, subControlName);
				if (!"".Equals(text))
				{
					control.Text = text;
				}

				// manage specific controls

				//toolstrip nested controls
				if (control is MenuStrip)
				{
					loadToolStripTexts(formName, subControlName, ((MenuStrip)control).Items);
				}
				else if (control is ToolStrip)
				{
					loadToolStripTexts(formName, subControlName, ((ToolStrip)control).Items);
				}
				//datagridview column header
				else if (control is DataGridView)
				{
					loadColumnHeaders(formName, subControlName, (DataGridView)control);
				}
				// tab control
				else if (control is TabControl)
				{
					loadTabTexts(formName, subControlName, (TabControl)control);
				}
				//other controls
				else
				{
					loadControlsTexts(formName, subControlName, control.Controls);
				}
			}
			catch (Exception e)
			{
				Logger.LogError(e.Message);
			}

		}

		/// <summary> Function loads passed control collection texts, validating their controls belonging to passed form  </summary>
		public void loadToolStripTexts(string formName, string parentName, ToolStripItemCollection controls)
		{
			string toolStripItemName;
			string text;

			if (controls == null)
				return;

			if (controls.Count == 0)
				return;

			try
			{
				foreach (ToolStripItem ctl in controls)
				{
					toolStripItemName = parentName;
					if (!toolStripItemName.Equals(""))
					{
						toolStripItemName += ".";
					}
					toolStripItemName += ctl.Name;

					// build key
					text = getMessage(formName, toolStripItemName);
					if (!"".Equals(text))
					{
						ctl.Text = text;
					}

					//tooltip
					text = getMessage(formName, toolStripItemName + ".tooltip");
					if (!"".Equals(text))
					{
						ctl.ToolTipText = text;
					}
					//inner drop down items
					if (ctl is ToolStripMenuItem)
					{
						loadToolStripTexts(formName, toolStripItemName, ((ToolStripMenuItem)ctl).DropDownItems);
					}
				}
			}
			catch (Exception e)
			{
				Logger.LogError(e.Message);
			}
		}

		/// <summary> Function loads passed control's column headers texts  </summary>
		public void loadColumnHeaders(string formName, string parentName, DataGridView control)
		{
			string headerName;
			string text;

			foreach (DataGridViewColumn column in control.Columns)
			{
				headerName = parentName;
				if (!headerName.Equals(""))
				{
					headerName += ".";
				}
				headerName += column.Name;

				// build key
				text = getMessage(formName, headerName);
				if (!"".Equals(text))
				{
					column.HeaderText = text;
				}
			}
		}

		/// <summary> Function loads passed tabCountrol's pages texts  </summary>
		public void loadTabTexts(string formName, string parentName, TabControl control)
		{
			string tabName;
			string text;

			foreach (TabPage tabPage in control.TabPages)
			{
				tabName = parentName;
				if (!tabName.Equals(""))
				{
					tabName += ".";
				}
				tabName += tabPage.Name;

				// build key
				text = getMessage(formName, tabName);
				if (!"".Equals(text))
				{
					tabPage.Text = text;
				}
			}
		}

		/// <summary> Function loads a message from passed form paramaters  </summary>
		public string loadFormMessage(Form form, string key)
		{
			return getMessage(form.Name, key);
		}

		/// <summary> Function loads a control texts based on its name and container name  </summary>
		public void loadControlText(Control control)
		{
			try
			{
				string text = getMessage(control.Parent.Name, control.Name);
				if (!"".Equals(text))
				{
					control.Text = text;
				}
			}
			catch (Exception e)
			{
				Logger.LogError(e.Message);
			}
		}

	}
}
