using System;
using System.Collections.Generic;

namespace BoardPrg4.Biz.Comm {
	public class ModbusAnswer : MessageAnswer {
		/// <summary>
		/// For serial devices, this is the device address, otherwise it should be set 0
		/// </summary>
		public byte DeviceAddress;
		/// <summary>
		/// Combined opcode
		/// </summary>
		public ModbusOpcode Opcode;
		/// <summary>
		/// Exception code. Only for error answers
		/// </summary>
		public ModbusExceptionCode ExceptionCode;
		/// <summary>
		/// Index of the first item to be read or written
		/// </summary>
		public ushort FirstItem;
		/// <summary>
		/// For multiple read requests: number of items requested
		/// </summary>
		public ushort NumberOfItems;
		/// <summary>
		/// Type of information to be read / written 
		/// </summary>
		public ModbusInformation InfoType;
		/// <summary>
		/// List of booleans, only filled for boolean meters
		/// </summary>
		public List<bool> BooleanItems;
		/// <summary>
		/// List of numerics, only filled for holding registers
		/// </summary>
		public List<ushort> NumericItems;
		/// <summary>
		/// List of textual values, only filled for texts
		/// </summary>
		public List<string> TextItems;
	}
}
