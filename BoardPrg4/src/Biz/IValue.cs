/*
 * Lets a value be set to its default, minimum, maximum or a random value for a configuration, and
 * be tested against its default.
 */
namespace BoardPrg4.Biz {
    public interface IValue {

        void setToDefaultValue(DeviceConfiguration devConf);
        void setToMinimunValue(DeviceConfiguration devConf);
        void setToMaximumValue(DeviceConfiguration devConf);
        void setToRandomValue(DeviceConfiguration devConf);

        bool isDefault( DeviceConfiguration devConf );
    }
}
