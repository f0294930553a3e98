/*
 * Round-trips an item through a parameter-file string: toParFile writes it, and fromParFile parses
 * it back with char sets, units and error helpers supplied.
 */
using System.Collections.Generic;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Comm;

namespace BoardPrg4.Biz {
    public interface IFilePar {
        void fromParFile(
			string stringValue,
			CustomCharSets charSets,
			List<ConfigurableUnit> units,
			ErrorUtil errorMessages,
			Languages languages
			);
        string toParFile();
    }
}
