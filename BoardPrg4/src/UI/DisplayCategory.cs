/*
 * Holds one display category: its index, tag, category type, the tab page hosting it, the UI
 * manager and an optional connected UI object. Once close has released the references, every
 * accessor logs an error and returns a fixed default instead of the stored value.
 */
using System.Windows.Forms;

using BoardPrg4.Biz;
using BoardPrg4.GenericBiz;


namespace BoardPrg4.UI {
	public class DisplayCategory {
		private const string ERR_OBJECT_CLOSED = "'DisplayCategory' object already closed";
		////////////////
		//// Construction
		private bool locClosing;
		private int locIndex;
		private string locTag;
		private DisplayCategoryType locCategoryType;
		private TabPage locContainer;
		private IUiManager locUiManager;
		/// <summary>
		/// Starts as null and is the only member that can change after construction, through the
		/// connectedObject setter.
		/// </summary>
		private IUiObject locConnectedObject;

		public DisplayCategory(int index, string tag, DisplayCategoryType categoryType, TabPage container, IUiManager manager) {
			locClosing = false;
			locIndex = index;
			locTag = tag;
			locCategoryType = categoryType;
			locContainer = container;
			locUiManager = manager;
			locConnectedObject = null;
		}
		////////////
		//// Closing
		public void close() {
			if(locClosing) {
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			// The flag is set before the references are cleared, so every later access takes the
			// closed path; index and category type keep their values but are no longer returned.
			locClosing = true;
			locTag = null;
			locContainer = null;
			locUiManager = null;
			locConnectedObject = null;
		}
		////////////
		//// Access: Get
		public int index {
			get {
				if(locClosing) {
					Logger.LogError(ERR_OBJECT_CLOSED);
					return 0;
				}
				return locIndex;
			}
		}
		public string tag {
			get {
				if(locClosing) {
					Logger.LogError(ERR_OBJECT_CLOSED);
					return "";
				}
				return locTag;
			}
		}
		public DisplayCategoryType categoryType {
			get {
				if(locClosing) {
					Logger.LogError(ERR_OBJECT_CLOSED);
					// A closed category reports CONFIG, so this value alone does not show whether
					// the category is still open.
					return DisplayCategoryType.CONFIG;
				}
				return locCategoryType;
			}
		}
		public TabPage container {
			get {
				if(locClosing) {
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return locContainer;
			}
		}
		public IUiManager uiManager {
			get {
				if(locClosing) {
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return locUiManager;
			}
		}
		public IUiObject connectedObject {
			get {
				if(locClosing) {
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return locConnectedObject;
			}
			set {
				if(locClosing) {
					Logger.LogError(ERR_OBJECT_CLOSED);
					return;
				}
				// Assigning null disconnects the object, which makes supported return false.
				locConnectedObject = value;
			}
		}
		public bool supported {
			get {
				if(locClosing) {
					Logger.LogError(ERR_OBJECT_CLOSED);
					return false;
				}
				// With no connected object the category counts as unsupported; otherwise the
				// connected object's isSupported gives the answer.
				if(locConnectedObject == null) {
					return false;
				}
				return locConnectedObject.isSupported();
			}
		}
	}
}
