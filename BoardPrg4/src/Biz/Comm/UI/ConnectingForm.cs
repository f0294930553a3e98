/*
 * A small window without borders shown while the communication client reaches the server (and
 * starts it); lblMessage tells the step under way.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BoardPrg4.Biz.Comm.UI
{
    public class ConnectingForm : Form
    {
        public Label lblMessage;

        public ConnectingForm()
        {
            lblMessage = new Label();
            lblMessage.Name = "lblMessage";
            lblMessage.Dock = DockStyle.Fill;
            lblMessage.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(lblMessage);
            Name = "ConnectingForm";
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(320, 60);
        }

        /// <summary>centers the window on its owner (on the screen, for an empty owner size)</summary>
        public void Initialize(Point ownerLocation, Size ownerSize)
        {
            if (ownerSize.IsEmpty)
            {
                Rectangle screen = Screen.PrimaryScreen.WorkingArea;
                ownerLocation = screen.Location;
                ownerSize = screen.Size;
            }
            Location = new Point(ownerLocation.X + (ownerSize.Width - Width) / 2, ownerLocation.Y + (ownerSize.Height - Height) / 2);
        }
    }
}
