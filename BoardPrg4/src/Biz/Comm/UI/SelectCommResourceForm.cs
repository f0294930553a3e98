/*
 * Modal dialog that lists communication resources in a sorted checked list, lets the user tick at
 * most one and optionally configure it, then returns its name. execute fills the list, ticks the
 * entry whose name matches selectedName, and after OK writes the ticked resource's name back. The
 * ItemCheck handler keeps the list single-choice and enables or disables the Config button.
 * OnConfig_Click hands the ticked resource to the client for editing and stores the result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Utility;

namespace BoardPrg4.Biz.Comm.UI
{
	public partial class SelectCommResourceForm : Form
	{
		ResultCondition	ResultValue		= ResultCondition.Error;
		CommClient					ClientReference	= null;
		List<CommResource>						CommResList		= null;
		/// <summary>
		/// Window handle passed unchanged to ConfigureTheResource.
		/// </summary>
		uint										OwnerHandle		= 0;
		/// <summary>
		/// Guards ItemCheck against re-entry, because SetItemChecked inside the handler raises
		/// ItemCheck again.
		/// </summary>
		bool										AntiRepeat		= false;

		public
		SelectCommResourceForm()
		{
			InitializeComponent();
		}

		//Il messaggio di chiusura viene inoltrato solo se la chiusura è dovuta a un menu di sistema.
		private void
		OnForm_Closing(object sender, FormClosingEventArgs e)
		{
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
			CommResList			= null;
		}

		public static ResultCondition
		execute
		( SpecificSettings			settings,
		  Languages					languages,
		  CommClient				commClient,
		  uint						windowHandle,
		  List<CommResource>		commResList,
		  ref string				selectedName
		)
		{
			SelectCommResourceForm dlg	= new SelectCommResourceForm();
			ResultCondition result		= dlg.Execute( settings, languages, commClient, windowHandle, commResList, ref selectedName );
			dlg.Close();
			dlg.Dispose();
			return result;
		}

		private ResultCondition
		Execute
		( SpecificSettings			settings,
		  Languages					languages,
		  CommClient				commClient,
		  uint						windowHandle,
		  List<CommResource>		commResList,
		  ref string				selectedName
		)
		{
			ResultValue				= ResultCondition.Error;
			CommResList				= commResList;
			ClientReference			= commClient;
			OwnerHandle				= windowHandle;

			AntiRepeat				= false;

			if( settings != null )
			{
				settings.loadWindowInfos( this );
			}
			if( ClientReference != null )
			{
				FormsUtil.checkOnScreen( this, ClientReference.GetOwnerForm() );
			}
			if( languages != null )
			{
				languages.loadFormAndControlTexts( this );
			}

			bool found	= false;

			lvResources.Items.Clear();
			if( CommResList != null )
			{
				foreach( CommResource res in CommResList )
				{
					bool isSelected	= false;

					// Only the first resource with a matching name is ticked, so a second entry
					// with the same name stays unticked.
					if( (selectedName == res.Name) && !found )
					{
						isSelected	= true;
						found			= true;
					}

					lvResources.Items.Add( res, isSelected );
				}
			}

			Refresh();
			ShowDialog();

			if( settings != null )
			{
				settings.saveWindowInfos( this );
			}

			if( ResultValue == ResultCondition.Ok )
			{
				// Takes the first ticked item in display order, which is sorted; with nothing
				// ticked the name becomes empty.
				if( lvResources.CheckedItems.Count > 0 )
				{
					CommResource res		= (CommResource)(lvResources.CheckedItems[0]);

					selectedName	= res.Name;
				}
				else
				{
					selectedName	= "";
				}
			}

			// With null arguments the handler changes no check or button state.
			OnlvResources_ItemCheck(null, null);

			return ResultValue;
		}

		//Per non impazzire si seleziona comunque solo una risorsa per volta.
		private void
		OnlvResources_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if( AntiRepeat )
			{
				return;
			}

			AntiRepeat				= true;

			if( e != null )
			{
				// ItemCheck fires before the change, so NewValue is the state being set; ticking
				// one item unticks all others and enables Config, while unticking disables it.
				if( e.NewValue == CheckState.Checked )
				{
					for( int i=0; i<lvResources.Items.Count; i++ )
					{
						if( i != e.Index )
						{
							lvResources.SetItemChecked( i, false );
						}
					}

					butConfig.Enabled	= true;
				}
				else
				{
					butConfig.Enabled	= false;
				}
			}

			AntiRepeat				= false;
		}
		private void
		OnConfig_Click(object sender, EventArgs e)
		{
			if( ClientReference == null )
			{
				return;
			}
			if( CommResList == null )
			{
				return;
			}
			if( lvResources.CheckedItems.Count == 0 )
			{
				return;
			}

			CommResource				res			= (CommResource)(lvResources.CheckedItems[0]);
			string						newConfig	= ClientReference.GetCommResourceConfig( res.TypeOfRes, res.Name );
			ResultCondition	itemResult;

			// The list and all buttons stay disabled while the client's configuration runs, so the
			// selection cannot change meanwhile.
			lvResources.Enabled		= false;
			butConfig.Enabled		= false;
			butCancel.Enabled		= false;
			butOk.Enabled			= false;

			itemResult	= ClientReference.ConfigureTheResource( OwnerHandle, res.TypeOfRes, res.Name, ref newConfig );

			// The edited configuration is stored only when the client reports Ok; otherwise
			// nothing is written.
			if( itemResult == ResultCondition.Ok )
			{
				ClientReference.SetCommResourceConfig( res.TypeOfRes, res.Name, newConfig );
			}

			lvResources.Enabled		= true;
			butConfig.Enabled		= true;
			butCancel.Enabled		= true;
			butOk.Enabled			= true;
		}

		private void
		OnOk_Click(object sender, EventArgs e)
		{
			ResultValue				= ResultCondition.Ok;
			DialogResult			= DialogResult.OK;
		}
		private void
		OnCancel_Click(object sender, EventArgs e)
		{
			DialogResult			= DialogResult.Cancel;
		}
	}
}
