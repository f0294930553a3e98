using System.Collections.Generic;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz {
    /// <summary>
    /// a parameter whose value is read from and written to device registers, starting at offset, which is moved past them
    /// </summary>
    public interface IConvertReadWrite {
        void fromDevice(List<ushort> registers, ref int offset, bool Mswf, CustomCharSets charSets, List<ConfigurableUnit> units, ErrorUtil errorMessages, Languages languages);
        void toDevice(List<ushort> registers, ref int offset, bool Mswf, CustomCharSets charSets, ErrorUtil errorMessages, Languages languages);
    }
}
