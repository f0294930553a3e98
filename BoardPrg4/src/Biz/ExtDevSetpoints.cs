/*
 * Keeps the setpoints read from one device file image and closes them whenever the list is closed
 * or cleared. fromDevFileImage asks the image for the setpoint count, decodes each index with
 * fillSetpoint and skips any that return null. As a result, a list position can differ from the
 * setpoint's internalIndex.
 */
using System.Collections.Generic;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz
{
	public class ExtDevSetpoints : List<ExtDevSetpoint>
	{
		bool locClosing;

		const string ERR_OBJECT_CLOSED = "'ExtDevSetpoints' object already closed";

		public ExtDevSetpoints()
		{
			locClosing = false;
		}

		public void close()
		{
			if (locClosing)
			{
				Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}
			locClosing = true;
			Clear();
		}

		/// <summary>
		/// Out-of-range or closed access logs and yields null instead of throwing, but only when
		/// called through the ExtDevSetpoints type.
		/// </summary>
		new public ExtDevSetpoint this[int index]
		{
			get
			{
				if (locClosing)
				{
					Logger.LogError(ERR_OBJECT_CLOSED);
					return null;
				}
				if (index < 0)
				{
					Logger.LogError("index less than zero");
					return null;
				}
				if (index >= Count)
				{
					Logger.LogError("index bigger than size");
					return null;
				}
				return base[index];
			}
		}

		new public void Clear()
		{
			foreach (ExtDevSetpoint setpoint in this)
				setpoint.close();
			base.Clear();
		}

		public static ExtDevSetpoints fromDevFileImage(ExtFileType extFileType, ExtFileImage extFileImage)
		{
			if (extFileImage == null)
			{
				Logger.LogError("extFileImage is null");
				return null;
			}
			ExtDevSetpoints ret = new ExtDevSetpoints();
			int n = extFileImage.getNumberOfSetpoints(extFileType);
			for (int i = 0; i < n; i++)
			{
				ExtDevSetpoint setpoint = extFileImage.fillSetpoint(extFileType, i);
				if (setpoint != null)
					ret.Add(setpoint);
			}
			return ret;
		}
	}
}
