/*
 * The message label of the logic editor: texts from the device files are shown as they are, an
 * ampersand included (no mnemonics).
 */
using System.Windows.Forms;

namespace BoardPrg4.UI.UserControls
{
    public class EnhancedLabel : Label
    {
        public EnhancedLabel()
        {
            UseMnemonic = false;
        }
    }
}
