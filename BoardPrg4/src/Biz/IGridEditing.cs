/*
 * Lets a grid cell start an in-place editor over a given rectangle from a key event, with three
 * IGridEditingRefresh callbacks for start, edit and abort.
 */
using BoardPrg4.GenericBiz;
using System.Windows.Forms;
using System.Drawing;
using BoardPrg4.Biz.Comm;

namespace BoardPrg4.Biz {

	public interface IGridEditing {

		void startEdit(
			SpecificSettings settings,
			Languages languages,
			Form parentForm,
			Rectangle editArea,
			KeyEventArgs e,
			CustomCharSets charSets,
			IGridEditingRefresh startCallback,
			IGridEditingRefresh editCallBack,
			IGridEditingRefresh abortCallBack
			);

	}

	public delegate void IGridEditingRefresh(object sender);

}
