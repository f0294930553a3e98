/*
 * Lists the resources the client uses with their status, while a connection is under way; the
 * Abort button, when shown, sets locCancelRequested.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Utility;

namespace BoardPrg4.Biz.Comm.UI
{
    public class ConnectStatusForm : Form
    {
        /// <summary>
        /// Starts false after Initialize and only the Abort click sets it to true; the click closes
        /// nothing, and the field is public so the caller can read the request.
        /// </summary>
        public bool locCancelRequested;

        private ListBox lstResources;
        private Button butAbort;
        private Languages locLanguages;
        private CommClient locCommClient;

        public ConnectStatusForm()
        {
            lstResources = new ListBox();
            lstResources.Name = "lstResources";
            lstResources.Dock = DockStyle.Fill;
            butAbort = new Button();
            butAbort.Name = "butAbort";
            butAbort.Text = "Abort";
            butAbort.Dock = DockStyle.Bottom;
            butAbort.Click += butAbort_Click;
            Controls.Add(lstResources);
            Controls.Add(butAbort);
            Name = "ShowConnectStatusForm";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 160);
        }

        /// <summary>
        /// Call before showing the form: it resets locCancelRequested, stores the client that
        /// UpdateList reads, and places the form against commClient.GetOwnerForm(), so commClient
        /// must not be null here.
        /// </summary>
        public void Initialize(SpecificSettings settings, Languages languages, CommClient commClient, bool showAbort)
        {
            locLanguages = languages;
            locCommClient = commClient;
            locCancelRequested = false;
            // With showAbort false nothing on the form can set locCancelRequested.
            butAbort.Visible = showAbort;
            if (languages != null)
            {
                languages.loadFormAndControlTexts(this);
            }
            FormsUtil.checkOnScreen(this, commClient.GetOwnerForm());
            UpdateList();
        }

        public void UpdateList()
        {
            // The list is rebuilt from scratch on each call, and stays empty until Initialize has
            // stored a client.
            lstResources.Items.Clear();
            if (locCommClient == null)
                return;
            foreach (CommResource resource in locCommClient.GetUsedResourcesList(false))
            {
                // The text is looked up under the form's Name with the key "ResourceStatus."
                // followed by the status; without Languages, or when the message is empty, the
                // next line falls back to the status's own ToString, giving "name: status".
                string status = locLanguages == null ? "" : locLanguages.getMessage(Name, "ResourceStatus." + resource.Status);
                lstResources.Items.Add(resource.Name + ": " + (status.Length > 0 ? status : resource.Status.ToString()));
            }
            // Refresh repaints at once instead of waiting for the next paint message.
            Refresh();
        }

        private void butAbort_Click(object sender, EventArgs e)
        {
            locCancelRequested = true;
        }
    }
}
