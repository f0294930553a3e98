/*
 * A UI-bound value that reports whether it is supported and whether it differs, and that can reset
 * or reload.
 */
using BoardPrg4.Biz.Comm;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz {

	public interface IUiObject {

		bool isDifferent();
		bool isSupported();

		void setToDefaultValue(DeviceConfiguration devConf);
		void copyDeviceToEdit(DeviceConfiguration devConf);

	}
}
