/*
 * Names which part of an item changed: edit value, device value, or unit.
 */
using System.Windows.Forms;

namespace BoardPrg4.Biz {
	public enum ModifiedField { editValue, deviceValue, measurementUnit }
}
