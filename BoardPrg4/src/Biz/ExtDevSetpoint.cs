/*
 * Holds one setpoint decoded from a device file image. It stores the index, description,
 * fixed-point layout, display digits, protection level and default, minimum and maximum values,
 * which arrive already scaled to doubles. Values are set once in the constructor and are
 * read-only. After close, every property and ToString log an error and return a neutral value (0,
 * empty string or ProtectionLevel.None) instead of the stored data.
 */
using System.Text;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz
{
	public class ExtDevSetpoint
	{
		/// <summary>
		/// Set by close; once true, the getters and ToString stop exposing stored data.
		/// </summary>
		bool locClosing;

		int locInternalIndex;
		string locDescription;
		/// <summary>
		/// Fractional bits of the raw fixed-point values; the stored doubles have already been
		/// divided by 2 to this power.
		/// </summary>
		int locNumberOfDecimalBits;
		/// <summary>
		/// The integer and decimal digit counts only shape the display pattern built by getFormat.
		/// </summary>
		int locNumberOfIntegerDigits;
		int locNumberOfDecimalDigits;
		ProtectionLevel locProtectionLevel;
		double locDefaultValue;
		double locMinimumValue;
		double locMaximumValue;

		const string ERR_OBJECT_CLOSED = "'ExtDevSetpoint' object already closed";

		public ExtDevSetpoint(
			int internalIndex,
			string description,
			int numberOfDecimalBits,
			int numberOfIntegerDigits,
			int numberOfDecimalDigits,
			ProtectionLevel protectionLevel,
			double defaultValue,
			double minimumValue,
			double maximumValue)
		{
			locClosing = false;

			locInternalIndex = internalIndex;
			locDescription = description;
			locNumberOfDecimalBits = numberOfDecimalBits;
			locNumberOfIntegerDigits = numberOfIntegerDigits;
			locNumberOfDecimalDigits = numberOfDecimalDigits;
			locProtectionLevel = protectionLevel;
			locDefaultValue = defaultValue;
			locMinimumValue = minimumValue;
			locMaximumValue = maximumValue;
		}

		/// <summary>
		/// A second call only logs an error; the numeric fields are kept, but the closed checks in
		/// the getters hide them.
		/// </summary>
		public void close()
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			locClosing = true;
			locDescription = null;
		}

		public int internalIndex
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return 0;
				}
				return locInternalIndex;
			}
		}

		public string description
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return "";
				}
				return locDescription;
			}
		}

		public int numberOfDecimalBits
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return 0;
				}
				return locNumberOfDecimalBits;
			}
		}

		public int numberOfIntegerDigits
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return 0;
				}
				return locNumberOfIntegerDigits;
			}
		}

		public int numberOfDecimalDigits
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return 0;
				}
				return locNumberOfDecimalDigits;
			}
		}

		public ProtectionLevel protectionLevel
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return ProtectionLevel.None;
				}
				return locProtectionLevel;
			}
		}

		public double defaultValue
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return 0;
				}
				return locDefaultValue;
			}
		}

		public double minimumValue
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return 0;
				}
				return locMinimumValue;
			}
		}

		public double maximumValue
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return 0;
				}
				return locMaximumValue;
			}
		}

		/// <summary>
		/// Builds a .NET custom numeric format: one '#' per integer digit beyond the first, a
		/// mandatory '0', then a point and one '0' per decimal digit. For example, 3 integer and 2
		/// decimal digits give "##0.00", and 0 or 1 integer digit with no decimals gives "0".
		/// </summary>
		public string getFormat()
		{
			StringBuilder sb = new StringBuilder();
			if (numberOfIntegerDigits > 1)
				sb.Append(new string('#', numberOfIntegerDigits-1));
			sb.Append("0");
			if (numberOfDecimalDigits > 0)
			{
				sb.Append(".");
				sb.Append(new string('0', numberOfDecimalDigits));
			}
			return sb.ToString();
		}

		public override string ToString()
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return "";
			}
			// With format "#0.0", description X, default 1.5 and range 0 to 10 give "X (1.5 /
			// 0.0...10.0 / None)", using the current culture's decimal separator.
			string format = getFormat();
			return locDescription
				+ " (" + locDefaultValue.ToString(format)
				+ " / " + locMinimumValue.ToString(format) + "..." + locMaximumValue.ToString(format)
				+ " / " + locProtectionLevel.ToString()
				+ ")";
		}
	}
}
