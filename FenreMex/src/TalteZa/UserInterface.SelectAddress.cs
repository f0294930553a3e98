/*
 * Modal dialog that edits a controller connection's timeout, delay and bus address plus, depending
 * on the resource type, a phone number or an IP mode, address and TCP port. Execute loads the ref
 * values into the controls, shows the dialog and, only when OK was pressed, parses the controls
 * back into the same ref parameters. ResultValue is the only link between the button handlers and
 * Execute: it starts as Error and only OnOk_Click turns it to Ok. Both buttons just hide the form,
 * which ends ShowDialog, so one instance can be shown again.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace FenreMex
{
	public partial class SelectAddressForm : Form
	{
		/// <summary>
		/// Reset to Error at every Execute, so cancelling or closing the window returns Error and
		/// leaves the ref arguments untouched.
		/// </summary>
		TalteZa.ResultCondition	ResultValue		= TalteZa.ResultCondition.Error;
		/// <summary>
		/// Set for the length of one Execute, used here only for localized texts, and cleared again
		/// when the form closes.
		/// </summary>
		TalteZa					ClientReference	= null;

		public
		SelectAddressForm()
		{
			InitializeComponent();
		}

		//Il messaggio di chiusura viene inoltrato solo se la chiusura è dovuta a un menu di sistema.
		private void
		OnForm_Closing(object sender, FormClosingEventArgs e)
		{
			// A close not started by the user becomes a hide, which still ends ShowDialog but
			// keeps the form and its controls alive.
			if( e.CloseReason != CloseReason.UserClosing )
			{
				e.Cancel	= true;
				Hide();
			}
		}
		private void
		OnForm_Closed(object sender, FormClosedEventArgs e)
		{
			ClientReference	= null;
		}

		public TalteZa.ResultCondition
		Execute
		( TalteZa		commClient,
		  Point						ownerLocation,
		  Size						ownerDimension,
		  CommResource				resource,
		  ref ushort					timeoutMs,
		  ref ushort					delayMs,
		  ref byte					busAddress,
		  ref string					phoneNumber,
		  ref TalteZa.IpAddressType ipType,
		  ref string					ipAddress,
		  ref ushort					tcpPort
		)
		{
			ResultValue				= TalteZa.ResultCondition.Error;
			ClientReference			= commClient;

			// Without a client the dialog keeps its current position and the designer's
			// placeholder texts.
			if( ClientReference != null )
			{
				// Centers the dialog on the owner using integer division: an owner at X=100 that
				// is 800 wide, with a dialog 400 wide, gives Left = 100 + (800-400)/2 = 300.
				Left					= ownerLocation.X + (ownerDimension.Width - Width)/2;
				Top						= ownerLocation.Y + (ownerDimension.Height - Height)/2;

				Text					= ClientReference.GetLocalizedText( TalteZa.LOCALIZED_MESSAGES.SELADD_TITLE );

				lblTimeout.Text			= ClientReference.GetLocalizedText( TalteZa.LOCALIZED_MESSAGES.SELADD_LBL_TIMEOUT );
				lblDelay.Text			= ClientReference.GetLocalizedText( TalteZa.LOCALIZED_MESSAGES.SELADD_LBL_DELAY );
				lblModbusAddress.Text	= ClientReference.GetLocalizedText( TalteZa.LOCALIZED_MESSAGES.SELADD_LBL_MODBUS );
				lblPhoneNumber.Text		= ClientReference.GetLocalizedText( TalteZa.LOCALIZED_MESSAGES.SELADD_LBL_PHONE );

				grpEthernet.Text		= ClientReference.GetLocalizedText( TalteZa.LOCALIZED_MESSAGES.SELADD_LBL_ETHERNET );
				optIpExplicit.Text		= ClientReference.GetLocalizedText( TalteZa.LOCALIZED_MESSAGES.SELADD_LBL_IP_EXPLICIT );
				optIpSimone.Text		= ClientReference.GetLocalizedText( TalteZa.LOCALIZED_MESSAGES.SELADD_LBL_IP_SIMONE );
				optIpTunnel.Text		= ClientReference.GetLocalizedText( TalteZa.LOCALIZED_MESSAGES.SELADD_LBL_IP_TUNNEL );
				lblIpAddressOrName.Text	= ClientReference.GetLocalizedText( TalteZa.LOCALIZED_MESSAGES.SELADD_LBL_IPADDRESS );
				lblTcpPort.Text			= ClientReference.GetLocalizedText( TalteZa.LOCALIZED_MESSAGES.SELADD_LBL_TCPPORT );

				butOk.Text				= ClientReference.GetLocalizedText( TalteZa.LOCALIZED_MESSAGES.SELADD_BUT_OK );
				butCancel.Text			= ClientReference.GetLocalizedText( TalteZa.LOCALIZED_MESSAGES.SELADD_BUT_CANCEL );
			}

			txtTimeout.Text			= timeoutMs.ToString();
			txtDelay.Text			= delayMs.ToString();
			txtModbusAddress.Text	= busAddress.ToString();
			txtPhoneNumber.Text		= phoneNumber;

			// Any type other than Simone or Tunnel is shown as Explicit.
			if( ipType == TalteZa.IpAddressType.Simone )
			{
				optIpSimone.Checked	= true;
			}
			else if( ipType == TalteZa.IpAddressType.Tunnel )
			{
				optIpTunnel.Checked	= true;
			}
			else
			{
				optIpExplicit.Checked	= true;
			}
		
			txtIpAddressOrName.Text	= ipAddress;
			txtTcpPort.Text			= tcpPort.ToString();

			// Modem shows the phone field and Ethernet shows the IP group, address and port; any
			// other type shows only timeout, delay and bus address.
			lblPhoneNumber.Visible		= false;
			txtPhoneNumber.Visible		= false;
			grpEthernet.Visible			= false;
			lblIpAddressOrName.Visible	= false;
			txtIpAddressOrName.Visible	= false;
			lblTcpPort.Visible			= false;
			txtTcpPort.Visible			= false;
			if( resource.TypeOfRes == CommResource.ResourceType.Modem )
			{
				lblPhoneNumber.Visible		= true;
				txtPhoneNumber.Visible		= true;
			}
			else if( resource.TypeOfRes == CommResource.ResourceType.Ethernet )
			{
				grpEthernet.Visible			= true;
				lblIpAddressOrName.Visible	= true;
				txtIpAddressOrName.Visible	= true;
				lblTcpPort.Visible			= true;
				txtTcpPort.Visible			= true;
			}

			Refresh();
			ShowDialog();

			// The ref parameters are written back only after OK; Convert.ToUInt16 accepts 0 to
			// 65535 and Convert.ToByte accepts 0 to 255, so a bus address of 300 does not fit.
			if( ResultValue == TalteZa.ResultCondition.Ok )
			{
				try
				{
					ushort	newTimeout	= Convert.ToUInt16(txtTimeout.Text);
					ushort	newDelay	= Convert.ToUInt16(txtDelay.Text);
					byte	newBus		= Convert.ToByte(txtModbusAddress.Text);
					ushort	newPort		= Convert.ToUInt16(txtTcpPort.Text);
					timeoutMs		= newTimeout;
					delayMs			= newDelay;
					busAddress		= newBus;
					phoneNumber		= txtPhoneNumber.Text.Trim();

					// Tunnel is tested before Simone, and with neither checked the type becomes
					// Explicit.
					if( optIpTunnel.Checked )
					{
						ipType		= TalteZa.IpAddressType.Tunnel;
					}
					else if( optIpSimone.Checked )
					{
						ipType		= TalteZa.IpAddressType.Simone;
					}
					else
					{
						ipType		= TalteZa.IpAddressType.Explicit;
					}

					ipAddress			= txtIpAddressOrName.Text.Trim();
					tcpPort				= newPort;
				}
				catch( Exception )
				{
					ResultValue		= TalteZa.ResultCondition.Error;
				}
			}

			return ResultValue;
		}

		private void
		OnOk_Click(object sender, EventArgs e)
		{
			// The only place that sets Ok; Hide ends the modal loop in Execute.
			ResultValue		= TalteZa.ResultCondition.Ok;
			Hide();
		}
		private void
		OnCancel_Click(object sender, EventArgs e)
		{
			Hide();
		}

		/// <summary>
		/// Each Enter handler selects the whole text, so typing replaces the old value.
		/// </summary>
		private void txtModbusAddress_Enter(object sender, EventArgs e)
		{
			txtModbusAddress.SelectAll();
		}
		private void txtPhoneNumber_Enter(object sender, EventArgs e)
		{
			txtPhoneNumber.SelectAll();
		}
		private void txtIpAddressOrName_Enter(object sender, EventArgs e)
		{
			txtIpAddressOrName.SelectAll();
		}
		private void txtTcpPort_Enter(object sender, EventArgs e)
		{
			txtTcpPort.SelectAll();
		}
		private void txtTimeout_Enter(object sender, EventArgs e)
		{
			txtTimeout.SelectAll();
		}
		private void txtDelay_Enter(object sender, EventArgs e)
		{
			txtDelay.SelectAll();
		}
	}
}
