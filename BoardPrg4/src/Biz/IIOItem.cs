/*
 * Common queries for an I/O item: difference, protection level, reset to default, and reload from
 * the device.
 */
namespace BoardPrg4.Biz {
	public interface IIOItem {
        bool isFunAtDisabledValue();
        bool isDifferent();
        ProtectionLevel getProtectionLevel();
        void setToDefaultValue(DeviceConfiguration devConf);
        void copyDeviceToEdit(DeviceConfiguration devConf);
    }
}
