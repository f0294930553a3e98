/*
 * Carries the result of the first phase of SpecificDeviceExtFileInfos.readFromDevice into its
 * second phase: the first call stores the table version, the files listed in the device's table
 * and a managed flag here, and the second call reads them back to update parameters. After close,
 * every getter logs an error and returns 0, null or false, and every setter ignores the value.
 */
using System.Collections.Generic;

namespace BoardPrg4.Biz
{
	public class ExtFilesTemporaryObject
	{
		private const string ERR_OBJECT_CLOSED = "'ExtFilesTemporaryObject' object already closed";
		private bool locClosing;

		private int locTableVersion;
		private List<ExtFile> locFileList;
		private bool locManaged;

		public ExtFilesTemporaryObject()
		{
			this.locClosing = false;
			// Stays at version 100 unless the device table carries the version 101 marker, so
			// unmarked tables are parsed with the 100 layout.
			this.locTableVersion = SpecificDeviceExtFileInfos.TABLE_VER_100;
			this.locFileList = new List<ExtFile>();
			this.locManaged = false;
		}

		public void close()
		{
			if (this.locClosing) {
				GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			this.locClosing = true;

			this.locFileList.Clear();
			this.locFileList = null;
		}

		public int tableVersion
		{
			get {
				if (this.locClosing) {
					GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return 0;
				}
				return this.locTableVersion;
			}
			set {
				if (this.locClosing) {
					GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return;
				}
				this.locTableVersion = value;
			}
		}

		public List<ExtFile> fileList
		{
			get {
				if (this.locClosing) {
					GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				return this.locFileList;
			}
		}

		public bool managed
		{
			get {
				if (this.locClosing) {
					GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return false;
				}
				return this.locManaged;
			}
			set {
				if (this.locClosing) {
					GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
					return;
				}
				this.locManaged = value;
			}
		}

	}
}
