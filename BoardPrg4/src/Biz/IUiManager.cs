/*
 * Defines the contract for a UI panel. assigInfos hands it the configuration, settings, languages,
 * required protection level and two untyped objects. Settings are saved and loaded under a tag,
 * and other calls show, refresh, enable and select items.
 */
using BoardPrg4.Biz.Comm;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz {
    public interface IUiManager {

        void assigInfos(
            DeviceConfiguration devConf,
            SpecificSettings settings,
			string settingsTag,
			Languages languages,
			ProtectionLevel requiredLevel,
			object specificObject1,
			object specificObject2
			);
        void saveSettings(SpecificSettings settings, string tag);
        void loadSettings(SpecificSettings settings, string tag);

        void setVisible(bool value);
        void updateUI(bool[] displayOptions);

        void enableUi(bool value);
        void enableControls(bool value);

        void selectItem(AMenu menu, Parameter parameter);
    }
}
