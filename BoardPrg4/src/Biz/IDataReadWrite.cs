/*
 * Defines the contract for moving a block of configuration data between a DeviceConfiguration and
 * a connected device, each transfer ending as ok, error or abort. Reads and writes take the same
 * inputs. These are a flag limiting the work to modified data and a message key with a progress
 * callback for feedback. There is also a password prompt, error and language helpers, and a ref
 * object the implementer may replace.
 */
using BoardPrg4.Biz.Comm;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;
using BoardPrg4.UI;

namespace BoardPrg4.Biz {
    public enum IDataReadWriteResult { ok, error, abort };

    public interface IDataReadWrite {

        IDataReadWriteResult readFromDevice(
			bool onlyModified,
			string messagekey,
			CommWrapper commWrapper,
            DeviceConfiguration devConf,
            ProgressDelegate progressCallback,
            CommWrapper.AskForStringPassword passwordCallback,
			ErrorUtil errorMessages,
			Languages languages,
			ref object auxObject
			);

        IDataReadWriteResult writeToDevice(
			bool onlyModified,
			string messagekey,
			CommWrapper commWrapper,
            DeviceConfiguration devConf,
            ProgressDelegate progressCallback,
            CommWrapper.AskForStringPassword passwordCallback,
			ErrorUtil errorMessages,
			Languages languages,
			ref object auxObject
			);

        /// <summary>
        /// Adds entries to the list the caller supplies instead of returning a new one.
        /// </summary>
        void getDifferences(
			DeviceConfiguration devConf,
			Languages languages,
			ListWithClose<DataReadWriteDifference> differences
			);

        void checkHigherPasswordLevel(ref ProtectionLevel level, bool onlyModified);

    }
}
