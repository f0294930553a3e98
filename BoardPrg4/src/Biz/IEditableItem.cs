/*
 * Describes an item with edit, saved and device copies: copies flow from device to edit and from
 * edit to saved, with checks for visibility and enabling.
 */
namespace BoardPrg4.Biz {
    public interface IEditableItem {
        void copyEditToSaved(DeviceConfiguration devConf);
        void copyDeviceToEdit(DeviceConfiguration devConf);

        bool isSaved();
        bool isDifferent();

        bool isVisible(bool connected);
        bool isEnabled();
        void setEnabled( bool value, bool setDefault, DeviceConfiguration devConf );
    }
}
