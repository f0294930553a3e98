/*
 * A text box that shows a tool tip of its own: ToolTipText is shown while the mouse is over it,
 * and nothing when it is empty.
 */
using System.Windows.Forms;

namespace BoardPrg4.UI.UserControls
{
    public class EnhancedTextBox : TextBox
    {
        private ToolTip locToolTip = new ToolTip();
        private string locToolTipText = "";

        public string ToolTipText
        {
            get { return locToolTipText; }
            set
            {
                locToolTipText = value ?? "";
                locToolTip.SetToolTip(this, locToolTipText);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                locToolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}
