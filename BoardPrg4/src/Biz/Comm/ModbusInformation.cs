/*
 * Numbers the Modbus data areas; value 2 is skipped, and DeviceInfo takes 5.
 */
namespace BoardPrg4.Biz.Comm {
	public enum ModbusInformation { CoilStatus = 0,
									 InputStatus = 1,
									 InputRegister = 3,
									 HoldingRegister = 4,
									 DeviceInfo = 5,
	}
}
