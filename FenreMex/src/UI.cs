/*
 * Keeps a tray-resident form that, once a second on the UI thread, rebuilds only the grid on the
 * visible tab from the MainThread object's client list, its resource list and each resource's
 * hardware and software links. A double-click maps the grid row back to the matching object,
 * zeroes its counters and rebuilds at once. A user close only minimizes the window. The form
 * really closes only after closeRequested is set, either by the tray Exit item or by the timer
 * when the main thread is disposed or sets mustCloseUI. setMainThread must be called before the
 * first timer tick, because the tick handler reads theMainThread without a null check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace FenreMex {
public class UI : Form {

	// Components
	[DllImport("user32.dll", EntryPoint="DestroyIcon", CharSet=CharSet.Auto)]
	static extern bool DestroyIcon(IntPtr handle);

	// Atributes
	private MainThread theMainThread;
	/// <summary>
	/// Read by UI_FormClosing: while this is false, a user close only minimizes the form. Every
	/// programmatic Close sets it to true first.
	/// </summary>
	private bool closeRequested;

	// Designer controls
	private IContainer components;
	private NotifyIcon trayIcon;
	private ContextMenuStrip trayIconContectMenu;
	private ToolStripMenuItem trayIconExitMenu;
	private TabControl tabDifferentViews;
	private TabPage tabInfos;
	private System.Windows.Forms.Timer timer1;
	private DataGridView gridClients;
	private TabPage tabResources;
	private DataGridView gridResources;
	/// <summary>
	/// The images are keyed CommPort (0), Ethernet (1) and Modem (2), and UpdateUI picks them by
	/// index. That index order and the ResourceType switches must stay in step.
	/// </summary>
	private ImageList imageList1;
	private TabPage tabDetails;
	private DataGridView gridDetails;
	private DataGridViewImageColumn clientIcon;
	private DataGridViewTextBoxColumn ClientName;
	private DataGridViewTextBoxColumn ClientSent;
	private DataGridViewTextBoxColumn ClientCorrect;
	private DataGridViewTextBoxColumn ClientWrong;
	private DataGridViewTextBoxColumn ClientMissing;
	private DataGridViewImageColumn resourceIcon;
	private DataGridViewTextBoxColumn resourceName;
	private DataGridViewTextBoxColumn resourceByteSent;
	private DataGridViewTextBoxColumn resourceByteReceived;
	private DataGridViewTextBoxColumn resourceSent;
	private DataGridViewTextBoxColumn resourceCorrect;
	private DataGridViewTextBoxColumn resourceWrong;
	private DataGridViewTextBoxColumn resourceMissing;
	/// <summary>
	/// This hidden column and the next two hold keys that gridDetails_CellDoubleClick reads back:
	/// the resource type name joined to the resource name, then the hardware link ID and the
	/// software link ID.
	/// </summary>
	private DataGridViewTextBoxColumn detailResID;
	private DataGridViewTextBoxColumn detailHwID;
	private DataGridViewTextBoxColumn detailSwID;
	private DataGridViewImageColumn detailClientImage;
	private DataGridViewTextBoxColumn detailClient;
	private DataGridViewImageColumn detailResourceImage;
	private DataGridViewTextBoxColumn detailResource;
	private DataGridViewTextBoxColumn detailID;
	private DataGridViewTextBoxColumn detailSent;
	private DataGridViewTextBoxColumn detailCorrect;
	private DataGridViewTextBoxColumn detailWrong;
	private DataGridViewTextBoxColumn detailMissing;

	// Constructor
	public UI() {
		// The name is set only when the thread has none, because a thread's Name can be assigned
		// once and a second assignment throws InvalidOperationException.
		if (Thread.CurrentThread.Name == null)
			Thread.CurrentThread.Name = "UI thread";

    // InitializeComponent must run first, since it creates trayIcon and the timer used below. The
    // form starts minimized and off the taskbar, so at first only the tray icon shows.
    InitializeComponent();
		closeRequested = false;
		WindowState = FormWindowState.Minimized;
		ShowInTaskbar = false;

		Text = Properties.Settings.Default.applicationDescription;
		// The title is the configured description, a space, then the four-part assembly version,
		// and the tray tooltip reuses it.
		Text += " " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
		trayIcon.Text = Text;
		// If icon extraction fails, the exception is swallowed and the form and tray keep their
		// default icons.
		try {
			this.Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
    	trayIcon.Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
    	} catch (Exception) {
    }
	}

	/// <summary>
	/// This is the only place theMainThread is assigned.
	/// </summary>
	public void setMainThread(MainThread mainThread) {
		theMainThread = mainThread;
	}

	private void UI_FormClosing(object sender, FormClosingEventArgs e) {
		CloseReason reason = e.CloseReason;
		// Only UserClosing is intercepted. Other close reasons, such as a Windows shutdown or
		// Application.Exit, pass through and close the form.
		if (reason == CloseReason.UserClosing) {
			// Application cannot close by clicking the [X], but instead this should
			// minimize the window.
			// The exception is if the application has been requested to close by
			// the main thread (in other words, if the "closeRequest" flag is true)
			// or if the device is shutting down.
			if (!closeRequested) {
				WindowState = FormWindowState.Minimized;
				ShowInTaskbar = false;
				e.Cancel = true;
			}
		}
	}

	private void trayIconExitMenu_Click(object sender, EventArgs e) {
		// The flag is set before Close so UI_FormClosing does not cancel this close.
		closeRequested = true;
		Close();
	}

	private void trayIcon_MouseClick(object sender, MouseEventArgs e) {
		if (e.Button == MouseButtons.Left) {
			// The grid is refreshed before the window is restored, because ticks skip the refresh
			// while the window is minimized. Right clicks are left to the tray's ContextMenuStrip.
			UpdateUI();
			WindowState = FormWindowState.Normal;
			ShowInTaskbar = true;
		}
	}

	/// <summary>
	/// Runs every 1000 ms (timer1.Interval). The refresh is skipped while minimized, but the close
	/// checks run on every tick.
	/// </summary>
	private void timer1_Tick(object sender, EventArgs e) {
		if (WindowState != FormWindowState.Minimized) {
			UpdateUI();
		}

		// Check if the main thread has been disposed
		if (theMainThread.isDisposed()) {
			Logger.LogStatus("theMainThread = null");
			closeRequested = true;
			Close();
			// Returning here skips the mustCloseUI check, so Close is called at most once per
			// tick.
			return;
		}

		// Check if the UI must be closed down
		if (theMainThread.mustCloseUI) {
			closeRequested = true;
			Close();
		}
	}

	/// <summary>
	/// Rebuilds the grid for the selected tab from scratch: 0 is Clients, 1 is Resources, 2 is
	/// Details, in the order the tabs are added in InitializeComponent. Any other index does
	/// nothing. The grid's rows are removed one at a time and then re-added from the current lists.
	/// </summary>
	private void UpdateUI() {
		int selectedTab = tabDifferentViews.SelectedIndex;
		switch (selectedTab) {
			case 0: {
				// Clients
				gridClients.SuspendLayout();

				// Clear all rows
				while (gridClients.Rows.Count > 0)
					gridClients.Rows.RemoveAt(0);

				if ((theMainThread != null) && (theMainThread.theClientList != null)) {
					for (int i = 0; i < theMainThread.theClientList.Count; i++) {
						Client client = null;
						try {
							// Each element is read inside try: if the indexer throws, client stays
							// null and that entry gets no row, so later rows shift up by one.
							client = theMainThread.theClientList[i];
						} catch (Exception) { }
						if (client != null) {
							// Empty defaults keep the row if getFullName or theFileName throws.
							// File.Exists("") is false, so the icon then falls back to the
							// executable's icon.
							string clientName = "";
							string fileName = "";
							try {
								clientName = client.getFullName();
								fileName = client.theFileName;
							} catch (Exception) { }

							// Icon, name and file name
							Icon icon = null;
							try {
								if (File.Exists(fileName))
									icon = Icon.ExtractAssociatedIcon(fileName);
							} catch (Exception) { }
							if (icon == null) {
								// Take the icon of the executable as a placeholder
								try {
									if (File.Exists(Application.ExecutablePath))
    								icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
    							} catch (Exception) { }
							}
							if (icon != null) {
								// An icon whose width differs from the system small-icon width is
								// resized. For example, a 32-pixel icon with a 16x16 SmallIconSize
								// is drawn bicubically into a 16x16 bitmap. That bitmap is turned
								// into an icon through its HICON, copied with new Icon(temp, 16,
								// 16), and then the temporary handle is destroyed.
								if (icon.Width != SystemInformation.SmallIconSize.Width) {
									// Convert the icon to the regular small icon size
									Size newIconSize = SystemInformation.SmallIconSize;
									Bitmap iconBitmap = new Bitmap(newIconSize.Width, newIconSize.Height);
									using (Graphics g = Graphics.FromImage(iconBitmap)) {
										g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
										g.DrawImage(icon.ToBitmap(), new Rectangle(Point.Empty, newIconSize));
									}
									// Replace the original icon with the new one
									try {
										Icon temp = Icon.FromHandle(iconBitmap.GetHicon());
										icon = new Icon(temp, 16, 16);
										DestroyIcon(temp.Handle);
									} catch (Exception e) {
										Logger.LogError(e.Message);
									}
								}
							}

							// Values
							gridClients.Rows.Add(new Object[] {
								icon?.ToBitmap(),
								clientName,
								client.sentMessages.ToString(),
								client.correctMessages.ToString(),
								client.wrongMessages.ToString(),
								client.missingMessages.ToString()
							});
						}
					}
				}
				gridClients.ResumeLayout();
				gridClients.Update();
			} return;

			case 1: {
				// Resources
				gridResources.SuspendLayout();

				// Clear all rows
				while (gridResources.Rows.Count > 0)
					gridResources.Rows.RemoveAt(0);

				if ((theMainThread != null) && (theMainThread.theResourceList != null)) {
					for (int i = 0; i < theMainThread.theResourceList.Count; i++) {
						Resource resource = null;
						try {
							resource = theMainThread.theResourceList[i];
						} catch (Exception) { }
						if (resource != null) {
							// The displayed name is Name, then the connection info in brackets,
							// then " - " and the status, in the form Name (info) - Status.
							string resourceName = resource.Name;
							resourceName += " ("
								+ resource.GetConnectionInfos()
								+ ") - " + resource.Status.ToString();
							Icon icon = null;
							try {
								// SerialPort uses image 0, Modem image 2 and Ethernet image 1. Any
								// other type leaves icon null, which gives an empty image cell.
								switch (resource.TypeOf) {
									case ResourceType.SerialPort:
										icon = Icon.FromHandle((((Bitmap)(imageList1.Images[0])).GetHicon()));
										break;
									case ResourceType.Modem:
										icon = Icon.FromHandle((((Bitmap)(imageList1.Images[2])).GetHicon()));
										break;
									case ResourceType.Ethernet:
										icon = Icon.FromHandle((((Bitmap)(imageList1.Images[1])).GetHicon()));
										break;
								}
								if (icon != null) {
									// a copy that owns its handle: the handle of GetHicon is destroyed at once
									Icon fromHandle = icon;
									icon = new Icon(fromHandle, fromHandle.Size);
									try {
										DestroyIcon(fromHandle.Handle);
									} catch (Exception) { }
								}
							} catch (Exception e) {
								Logger.LogError(e.Message);
							}
							if (icon != null) {
								if (icon.Width != SystemInformation.SmallIconSize.Width) {
									// Convert the icon to the regular small icon size
									Size newIconSize = SystemInformation.SmallIconSize;
									Bitmap iconBitmap = new Bitmap(newIconSize.Width, newIconSize.Height);
									using (Graphics g = Graphics.FromImage(iconBitmap)) {
										g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
										g.DrawImage(icon.ToBitmap(), new Rectangle(Point.Empty, newIconSize));
									}
									// Replace the original icon with the new one
									try {
										Icon temp = Icon.FromHandle(iconBitmap.GetHicon());
										icon = new Icon(temp, 16, 16);
										DestroyIcon(temp.Handle);
									} catch (Exception e) {
										Logger.LogError(e.Message);
									}
								}
							}

							// Values
							gridResources.Rows.Add(new Object[] {
								icon?.ToBitmap(),
								resourceName,
								resource.SentBytes.ToString(),
								resource.ReceivedBytes.ToString(),
								resource.SentMessages.ToString(),
								resource.CorrectMessages.ToString(),
								resource.WrongMessages.ToString(),
								resource.MissingMessages.ToString()
							});
						}
					}
				}
				gridResources.ResumeLayout();
				gridResources.Update();
			} return;

			case 2: {
				// Details
				gridDetails.SuspendLayout();

				// Clear all rows
				while (gridDetails.Rows.Count > 0)
					gridDetails.Rows.RemoveAt(0);

				// Emits one row per software link under each hardware link of each resource.
				// Software links are skipped when a link list is null or an element read throws.
				if ((theMainThread != null) && (theMainThread.theResourceList != null)) {
					for (int i = 0; i < theMainThread.theResourceList.Count; i++) {
						Resource resource = null;
						try {
							resource = theMainThread.theResourceList[i];
						} catch (Exception) { }
						if (resource != null) {
							// Resource name
							string resourceName = resource.Name;

							// Resource icon
							Icon resourceIcon = null;
							try {
								switch (resource.TypeOf) {
									case ResourceType.SerialPort:
										resourceIcon = Icon.FromHandle((((Bitmap)(imageList1.Images[0])).GetHicon()));
										break;
									case ResourceType.Modem:
										resourceIcon = Icon.FromHandle((((Bitmap)(imageList1.Images[2])).GetHicon()));
										break;
									case ResourceType.Ethernet:
										resourceIcon = Icon.FromHandle((((Bitmap)(imageList1.Images[1])).GetHicon()));
										break;
								}
								if (resourceIcon != null) {
									// a copy that owns its handle: the handle of GetHicon is destroyed at once
									Icon fromHandle = resourceIcon;
									resourceIcon = new Icon(fromHandle, fromHandle.Size);
									try {
										DestroyIcon(fromHandle.Handle);
									} catch (Exception) { }
								}
							} catch (Exception e) {
								Logger.LogError(e.Message);
							}
							if (resourceIcon != null) {
								if (resourceIcon.Width != SystemInformation.SmallIconSize.Width) {
									// Convert the icon to the regular small icon size
									Size newIconSize = SystemInformation.SmallIconSize;
									Bitmap iconBitmap = new Bitmap(newIconSize.Width, newIconSize.Height);
									using (Graphics g = Graphics.FromImage(iconBitmap)) {
										g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
										g.DrawImage(resourceIcon.ToBitmap(), new Rectangle(Point.Empty, newIconSize));
									}
									// Replace the original icon with the new one
									try {
										Icon temp = Icon.FromHandle(iconBitmap.GetHicon());
										resourceIcon = new Icon(temp, 16, 16);
										DestroyIcon(temp.Handle);
									} catch (Exception e) {
										Logger.LogError(e.Message);
									}
								}
							}

							if (resource.HwLinkList != null) {
								for (int j = 0; j < resource.HwLinkList.Count; j++) {
									HardwareLink hwLink = null;
									try {
										hwLink = resource.HwLinkList[j];
									} catch (Exception) { }
									if (hwLink != null) {

										// Client name
										string clientName = "";
										string fileName = "";
										try {
											clientName = hwLink.client.getFullName();
											fileName = hwLink.client.theFileName;
										} catch (Exception) { }

										// Client icon
										Icon clientIcon = null;
										// There is no File.Exists check here. An empty or invalid
										// path makes ExtractAssociatedIcon throw, and the catch
										// falls back to the executable's icon.
										try {
											clientIcon = Icon.ExtractAssociatedIcon(fileName);
										} catch (Exception) {
											try {
												clientIcon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
											} catch (Exception) { }
										}

										if (clientIcon != null) {
											if (clientIcon.Width != SystemInformation.SmallIconSize.Width) {
												// Convert the icon to the regular small icon size
												Size newIconSize = SystemInformation.SmallIconSize;
												Bitmap iconBitmap = new Bitmap(newIconSize.Width, newIconSize.Height);
												using (Graphics g = Graphics.FromImage(iconBitmap)) {
													g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
													// If drawing fails, the error is logged and the
													// blank bitmap is still converted, so the row gets
													// an empty icon of the right size.
													try {
														g.DrawImage(clientIcon.ToBitmap(), new Rectangle(Point.Empty, newIconSize));
													} catch (Exception e) {
														Logger.LogError(e.Message);
													}
												}
												// Replace the original icon with the new one
												try {
													Icon temp = Icon.FromHandle(iconBitmap.GetHicon());
													clientIcon = new Icon(temp, 16, 16);
													DestroyIcon(temp.Handle);
												} catch (Exception e) {
													Logger.LogError(e.Message);
												}
											}
										}

										// clientIcon and clientName are computed once per hardware
										// link and shared by every software-link row beneath it.
										if (hwLink.theSoftwareLinks != null) {
											for (int k = 0; k < hwLink.theSoftwareLinks.Count; k++) {
												SoftwareLink swLink = null;
												try {
													swLink = hwLink.theSoftwareLinks[k];
												} catch (Exception) { }
												if (swLink != null) {
													// Values
													gridDetails.Rows.Add(new Object[] {
														resource.TypeOf.ToString() + resource.Name,
														hwLink.ID.ToString(),
														swLink.ID.ToString(),
														clientIcon?.ToBitmap(),
														clientName,
														resourceIcon?.ToBitmap(),
														resourceName,
														swLink.tag,
														swLink.sentMessages.ToString(),
														swLink.correctMessages.ToString(),
														swLink.wrongMessages.ToString(),
														swLink.missingMessages.ToString()
													});
												}
											}
										}

									}
								}
							}
						}
					}
				}
				gridDetails.ResumeLayout();
				gridDetails.Update();
			} return;

			default: return;
		}
	}

	/// <summary>
	/// Relies on grid row i corresponding to theResourceList[i]. That holds when UpdateUI added a
	/// row for every list entry.
	/// </summary>
	private void gridResources_CellDoubleClick(object sender, DataGridViewCellEventArgs e) {
		if (e.RowIndex < 0)
			return;

		// Double click on a resource in the second tab
		Resource resource = null;
		try {
			// An index outside the list throws and is caught here, leaving resource null so
			// nothing is reset.
			resource = theMainThread.theResourceList[e.RowIndex];
		} catch (Exception) { }
		if (resource != null) {
			resource.ClearCounters();

			// Update the gui immediately to avoid a flickering effect
			UpdateUI();
		}
	}

	/// <summary>
	/// Uses the same row-to-list index mapping as the resources grid, and zeroes the four client
	/// counters directly.
	/// </summary>
	private void gridClients_CellDoubleClick(object sender, DataGridViewCellEventArgs e) {
		if (e.RowIndex < 0)
			return;
		Client client = null;
		try {
			client = theMainThread.theClientList[e.RowIndex];
		} catch (Exception) { }
		if (client != null) {
			client.sentMessages = 0;
			client.correctMessages = 0;
			client.wrongMessages = 0;
			client.missingMessages = 0;
			UpdateUI();
		}
	}

	/// <summary>
	/// Finds the row's objects by content rather than by row index. The first resource whose
	/// type-and-name key equals cell 0 is used, then the first client whose full name equals cell
	/// 4. Only the link found through resource.findSoftwareLink with the parsed cell 2 ID is reset.
	/// </summary>
	private void gridDetails_CellDoubleClick(object sender, DataGridViewCellEventArgs e) {
		if (e.RowIndex < 0)
			return;

		if (theMainThread != null) {

			// Search for the matching resource
			for (int r = 0; r < theMainThread.theResourceList.Count; r++) {
				Resource resource = null;
				try {
					resource = theMainThread.theResourceList[r];
				} catch (Exception) { }
				if (resource != null) {
					if ((resource.TypeOf.ToString() + resource.Name) == (string)gridDetails.Rows[e.RowIndex].Cells[0].Value) {

						// now search for the matching client
						for (int c = 0; c < theMainThread.theClientList.Count; c++) {
							Client client = null;
							try {
								client = theMainThread.theClientList[c];
							} catch (Exception) { }
							if (client != null) {
								if (client.getFullName() == (string)gridDetails.Rows[e.RowIndex].Cells[4].Value) {

									// now search for the matching sw link and clear the counters
									uint listSwLinkID = 0;
									// If parsing fails, TryParse sets listSwLinkID to 0, and the
									// lookup then runs with ID 0.
									UInt32.TryParse((string)gridDetails.Rows[e.RowIndex].Cells[2].Value, out listSwLinkID);
									SoftwareLink swLink = resource.findSoftwareLink(client, listSwLinkID);
									if (swLink != null) {
										swLink.sentMessages = 0;
										swLink.correctMessages = 0;
										swLink.wrongMessages = 0;
										swLink.missingMessages = 0;
										// Update the gui immediately to avoid a flickering effect
										UpdateUI();
									}
									// Returns after the first client whose name matches, whether
									// or not a software link was found.
									return;
								}
							}
						}
						// Returns once the resource key has matched, even when no client matched,
						// so later resources are not searched.
						return;
					}
				}
			}
		}



	}

	private void tabDifferentViews_TabIndexChanged(object sender, EventArgs e) {
		UpdateUI();
	}

	private void UI_Load(object sender, EventArgs e) {
	}

	/// <summary>
	/// components owns the context menu, timer and image list, and the tray icon under .NET; Mono's
	/// NotifyIcon does not join the container it is given, so it is disposed by itself. This stops
	/// the timer and removes the tray icon, along with disposing the grids through base.Dispose.
	/// </summary>
	protected override void Dispose(bool disposing) {
		if (disposing && (components != null)) {
			// else its finalizer removes it at exit, through a closed X connection, and the process dies
			trayIcon.Dispose();
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// The tab order set here (Clients, Resources, Details) defines the indices UpdateUI switches
	/// on. The images load from the form's resources in the index order the resource switches
	/// expect. The timer is enabled here, so ticks begin once the message loop runs. The grids
	/// forbid user-added and user-deleted rows, so their rows are exactly those UpdateUI adds.
	/// </summary>
	private void InitializeComponent() {
		components = new Container();
		DataGridViewCellStyle clientsAlternatingStyle = new DataGridViewCellStyle();
		DataGridViewCellStyle clientsCellStyle = new DataGridViewCellStyle();
		DataGridViewCellStyle resourcesAlternatingStyle = new DataGridViewCellStyle();
		DataGridViewCellStyle resourcesCellStyle = new DataGridViewCellStyle();
		DataGridViewCellStyle detailsAlternatingStyle = new DataGridViewCellStyle();
		DataGridViewCellStyle detailsCellStyle = new DataGridViewCellStyle();
		ComponentResourceManager resources = new ComponentResourceManager(typeof(UI));
		trayIcon = new NotifyIcon(components);
		trayIconContectMenu = new ContextMenuStrip(components);
		trayIconExitMenu = new ToolStripMenuItem();
		tabDifferentViews = new TabControl();
		tabInfos = new TabPage();
		gridClients = new DataGridView();
		clientIcon = new DataGridViewImageColumn();
		ClientName = new DataGridViewTextBoxColumn();
		ClientSent = new DataGridViewTextBoxColumn();
		ClientCorrect = new DataGridViewTextBoxColumn();
		ClientWrong = new DataGridViewTextBoxColumn();
		ClientMissing = new DataGridViewTextBoxColumn();
		tabResources = new TabPage();
		gridResources = new DataGridView();
		resourceIcon = new DataGridViewImageColumn();
		resourceName = new DataGridViewTextBoxColumn();
		resourceByteSent = new DataGridViewTextBoxColumn();
		resourceByteReceived = new DataGridViewTextBoxColumn();
		resourceSent = new DataGridViewTextBoxColumn();
		resourceCorrect = new DataGridViewTextBoxColumn();
		resourceWrong = new DataGridViewTextBoxColumn();
		resourceMissing = new DataGridViewTextBoxColumn();
		tabDetails = new TabPage();
		gridDetails = new DataGridView();
		detailResID = new DataGridViewTextBoxColumn();
		detailHwID = new DataGridViewTextBoxColumn();
		detailSwID = new DataGridViewTextBoxColumn();
		detailClientImage = new DataGridViewImageColumn();
		detailClient = new DataGridViewTextBoxColumn();
		detailResourceImage = new DataGridViewImageColumn();
		detailResource = new DataGridViewTextBoxColumn();
		detailID = new DataGridViewTextBoxColumn();
		detailSent = new DataGridViewTextBoxColumn();
		detailCorrect = new DataGridViewTextBoxColumn();
		detailWrong = new DataGridViewTextBoxColumn();
		detailMissing = new DataGridViewTextBoxColumn();
		timer1 = new System.Windows.Forms.Timer(components);
		imageList1 = new ImageList(components);
		trayIconContectMenu.SuspendLayout();
		tabDifferentViews.SuspendLayout();
		tabInfos.SuspendLayout();
		((ISupportInitialize)gridClients).BeginInit();
		tabResources.SuspendLayout();
		((ISupportInitialize)gridResources).BeginInit();
		tabDetails.SuspendLayout();
		((ISupportInitialize)gridDetails).BeginInit();
		SuspendLayout();

		// trayIcon
		trayIcon.ContextMenuStrip = trayIconContectMenu;
		trayIcon.Text = "notifyIcon1";
		trayIcon.Visible = true;
		trayIcon.MouseClick += new MouseEventHandler(trayIcon_MouseClick);

		// trayIconContectMenu
		trayIconContectMenu.Items.AddRange(new ToolStripItem[] { trayIconExitMenu });
		trayIconContectMenu.Name = "trayIconContectMenu";
		trayIconContectMenu.Size = new Size(93, 26);

		// trayIconExitMenu
		trayIconExitMenu.Name = "trayIconExitMenu";
		trayIconExitMenu.Size = new Size(92, 22);
		trayIconExitMenu.Text = "Exit";
		trayIconExitMenu.Click += new EventHandler(trayIconExitMenu_Click);

		// tabDifferentViews
		tabDifferentViews.Controls.Add(tabInfos);
		tabDifferentViews.Controls.Add(tabResources);
		tabDifferentViews.Controls.Add(tabDetails);
		tabDifferentViews.Dock = DockStyle.Fill;
		tabDifferentViews.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
		tabDifferentViews.Location = new Point(0, 0);
		tabDifferentViews.Name = "tabDifferentViews";
		tabDifferentViews.SelectedIndex = 0;
		tabDifferentViews.Size = new Size(833, 312);
		tabDifferentViews.TabIndex = 1;
		tabDifferentViews.SelectedIndexChanged += new EventHandler(tabDifferentViews_TabIndexChanged);

		// tabInfos
		tabInfos.Controls.Add(gridClients);
		tabInfos.Location = new Point(4, 25);
		tabInfos.Name = "tabInfos";
		tabInfos.Padding = new Padding(3);
		tabInfos.Size = new Size(825, 283);
		tabInfos.TabIndex = 0;
		tabInfos.Text = "Clients";
		tabInfos.UseVisualStyleBackColor = true;

		// gridClients
		gridClients.AllowUserToAddRows = false;
		gridClients.AllowUserToDeleteRows = false;
		clientsAlternatingStyle.BackColor = Color.FromArgb(255, 255, 128);
		gridClients.AlternatingRowsDefaultCellStyle = clientsAlternatingStyle;
		gridClients.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
		gridClients.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
		gridClients.BorderStyle = BorderStyle.Fixed3D;
		gridClients.CellBorderStyle = DataGridViewCellBorderStyle.Raised;
		gridClients.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
		gridClients.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
		gridClients.Columns.AddRange(new DataGridViewColumn[] {
			clientIcon,
			ClientName,
			ClientSent,
			ClientCorrect,
			ClientWrong,
			ClientMissing
		});
		clientsCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
		clientsCellStyle.BackColor = SystemColors.Window;
		clientsCellStyle.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
		clientsCellStyle.ForeColor = SystemColors.ControlText;
		clientsCellStyle.SelectionBackColor = SystemColors.Window;
		clientsCellStyle.SelectionForeColor = SystemColors.ControlText;
		clientsCellStyle.WrapMode = DataGridViewTriState.False;
		gridClients.DefaultCellStyle = clientsCellStyle;
		gridClients.Dock = DockStyle.Fill;
		gridClients.EditMode = DataGridViewEditMode.EditProgrammatically;
		gridClients.Location = new Point(3, 3);
		gridClients.MultiSelect = false;
		gridClients.Name = "gridClients";
		gridClients.ReadOnly = true;
		gridClients.RowHeadersVisible = false;
		gridClients.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
		gridClients.SelectionMode = DataGridViewSelectionMode.CellSelect;
		gridClients.ShowCellErrors = false;
		gridClients.ShowCellToolTips = false;
		gridClients.ShowEditingIcon = false;
		gridClients.ShowRowErrors = false;
		gridClients.Size = new Size(819, 277);
		gridClients.TabIndex = 2;
		gridClients.CellDoubleClick += new DataGridViewCellEventHandler(gridClients_CellDoubleClick);

		// clientIcon
		clientIcon.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		clientIcon.FillWeight = 20.30457F;
		clientIcon.HeaderText = "";
		clientIcon.MinimumWidth = 20;
		clientIcon.Name = "clientIcon";
		clientIcon.ReadOnly = true;
		clientIcon.Resizable = DataGridViewTriState.False;
		clientIcon.Width = 21;

		// ClientName
		ClientName.FillWeight = 179.6954F;
		ClientName.HeaderText = "Name";
		ClientName.Name = "ClientName";
		ClientName.ReadOnly = true;
		ClientName.SortMode = DataGridViewColumnSortMode.NotSortable;

		// ClientSent
		ClientSent.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		ClientSent.HeaderText = "Sent";
		ClientSent.Name = "ClientSent";
		ClientSent.ReadOnly = true;
		ClientSent.SortMode = DataGridViewColumnSortMode.NotSortable;

		// ClientCorrect
		ClientCorrect.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		ClientCorrect.HeaderText = "Correct";
		ClientCorrect.Name = "ClientCorrect";
		ClientCorrect.ReadOnly = true;
		ClientCorrect.SortMode = DataGridViewColumnSortMode.NotSortable;

		// ClientWrong
		ClientWrong.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		ClientWrong.HeaderText = "Wrong";
		ClientWrong.Name = "ClientWrong";
		ClientWrong.ReadOnly = true;
		ClientWrong.SortMode = DataGridViewColumnSortMode.NotSortable;

		// ClientMissing
		ClientMissing.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		ClientMissing.HeaderText = "Missing";
		ClientMissing.Name = "ClientMissing";
		ClientMissing.ReadOnly = true;
		ClientMissing.SortMode = DataGridViewColumnSortMode.NotSortable;

		// tabResources
		tabResources.Controls.Add(gridResources);
		tabResources.Location = new Point(4, 25);
		tabResources.Name = "tabResources";
		tabResources.Padding = new Padding(3);
		tabResources.Size = new Size(825, 283);
		tabResources.TabIndex = 1;
		tabResources.Text = "Resources";
		tabResources.UseVisualStyleBackColor = true;

		// gridResources
		gridResources.AllowUserToAddRows = false;
		gridResources.AllowUserToDeleteRows = false;
		resourcesAlternatingStyle.BackColor = Color.FromArgb(255, 255, 128);
		gridResources.AlternatingRowsDefaultCellStyle = resourcesAlternatingStyle;
		gridResources.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
		gridResources.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
		gridResources.BorderStyle = BorderStyle.Fixed3D;
		gridResources.CellBorderStyle = DataGridViewCellBorderStyle.Raised;
		gridResources.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
		gridResources.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
		gridResources.Columns.AddRange(new DataGridViewColumn[] {
			resourceIcon,
			resourceName,
			resourceByteSent,
			resourceByteReceived,
			resourceSent,
			resourceCorrect,
			resourceWrong,
			resourceMissing
		});
		resourcesCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
		resourcesCellStyle.BackColor = SystemColors.Window;
		resourcesCellStyle.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
		resourcesCellStyle.ForeColor = SystemColors.ControlText;
		resourcesCellStyle.SelectionBackColor = SystemColors.Window;
		resourcesCellStyle.SelectionForeColor = SystemColors.ControlText;
		resourcesCellStyle.WrapMode = DataGridViewTriState.False;
		gridResources.DefaultCellStyle = resourcesCellStyle;
		gridResources.Dock = DockStyle.Fill;
		gridResources.EditMode = DataGridViewEditMode.EditProgrammatically;
		gridResources.Location = new Point(3, 3);
		gridResources.MultiSelect = false;
		gridResources.Name = "gridResources";
		gridResources.ReadOnly = true;
		gridResources.RowHeadersVisible = false;
		gridResources.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
		gridResources.SelectionMode = DataGridViewSelectionMode.CellSelect;
		gridResources.ShowCellErrors = false;
		gridResources.ShowCellToolTips = false;
		gridResources.ShowEditingIcon = false;
		gridResources.ShowRowErrors = false;
		gridResources.Size = new Size(819, 277);
		gridResources.TabIndex = 3;
		gridResources.CellDoubleClick += new DataGridViewCellEventHandler(gridResources_CellDoubleClick);

		// resourceIcon
		resourceIcon.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		resourceIcon.FillWeight = 20.30457F;
		resourceIcon.HeaderText = "";
		resourceIcon.MinimumWidth = 20;
		resourceIcon.Name = "resourceIcon";
		resourceIcon.ReadOnly = true;
		resourceIcon.Resizable = DataGridViewTriState.False;
		resourceIcon.Width = 21;

		// resourceName
		resourceName.FillWeight = 179.6954F;
		resourceName.HeaderText = "Name";
		resourceName.Name = "resourceName";
		resourceName.ReadOnly = true;
		resourceName.SortMode = DataGridViewColumnSortMode.NotSortable;

		// resourceByteSent
		resourceByteSent.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		resourceByteSent.HeaderText = "Bytes sent";
		resourceByteSent.Name = "resourceByteSent";
		resourceByteSent.ReadOnly = true;
		resourceByteSent.SortMode = DataGridViewColumnSortMode.NotSortable;
		resourceByteSent.Width = 105;

		// resourceByteReceived
		resourceByteReceived.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		resourceByteReceived.HeaderText = "Bytes rec.";
		resourceByteReceived.Name = "resourceByteReceived";
		resourceByteReceived.ReadOnly = true;
		resourceByteReceived.SortMode = DataGridViewColumnSortMode.NotSortable;
		resourceByteReceived.Width = 104;

		// resourceSent
		resourceSent.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		resourceSent.HeaderText = "Sent";
		resourceSent.Name = "resourceSent";
		resourceSent.ReadOnly = true;
		resourceSent.SortMode = DataGridViewColumnSortMode.NotSortable;

		// resourceCorrect
		resourceCorrect.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		resourceCorrect.HeaderText = "Correct";
		resourceCorrect.Name = "resourceCorrect";
		resourceCorrect.ReadOnly = true;
		resourceCorrect.SortMode = DataGridViewColumnSortMode.NotSortable;

		// resourceWrong
		resourceWrong.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		resourceWrong.HeaderText = "Wrong";
		resourceWrong.Name = "resourceWrong";
		resourceWrong.ReadOnly = true;
		resourceWrong.SortMode = DataGridViewColumnSortMode.NotSortable;

		// resourceMissing
		resourceMissing.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		resourceMissing.HeaderText = "Missing";
		resourceMissing.Name = "resourceMissing";
		resourceMissing.ReadOnly = true;
		resourceMissing.SortMode = DataGridViewColumnSortMode.NotSortable;

		// tabDetails
		tabDetails.Controls.Add(gridDetails);
		tabDetails.Location = new Point(4, 25);
		tabDetails.Name = "tabDetails";
		tabDetails.Size = new Size(825, 283);
		tabDetails.TabIndex = 2;
		tabDetails.Text = "Details";
		tabDetails.UseVisualStyleBackColor = true;

		// gridDetails
		gridDetails.AllowUserToAddRows = false;
		gridDetails.AllowUserToDeleteRows = false;
		detailsAlternatingStyle.BackColor = Color.FromArgb(255, 255, 128);
		gridDetails.AlternatingRowsDefaultCellStyle = detailsAlternatingStyle;
		gridDetails.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
		gridDetails.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
		gridDetails.BorderStyle = BorderStyle.Fixed3D;
		gridDetails.CellBorderStyle = DataGridViewCellBorderStyle.Raised;
		gridDetails.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
		gridDetails.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
		gridDetails.Columns.AddRange(new DataGridViewColumn[] {
			detailResID,
			detailHwID,
			detailSwID,
			detailClientImage,
			detailClient,
			detailResourceImage,
			detailResource,
			detailID,
			detailSent,
			detailCorrect,
			detailWrong,
			detailMissing
		});
		detailsCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
		detailsCellStyle.BackColor = SystemColors.Window;
		detailsCellStyle.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
		detailsCellStyle.ForeColor = SystemColors.ControlText;
		detailsCellStyle.SelectionBackColor = SystemColors.Window;
		detailsCellStyle.SelectionForeColor = SystemColors.ControlText;
		detailsCellStyle.WrapMode = DataGridViewTriState.False;
		gridDetails.DefaultCellStyle = detailsCellStyle;
		gridDetails.Dock = DockStyle.Fill;
		gridDetails.EditMode = DataGridViewEditMode.EditProgrammatically;
		gridDetails.Location = new Point(0, 0);
		gridDetails.MultiSelect = false;
		gridDetails.Name = "gridDetails";
		gridDetails.ReadOnly = true;
		gridDetails.RowHeadersVisible = false;
		gridDetails.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
		gridDetails.SelectionMode = DataGridViewSelectionMode.CellSelect;
		gridDetails.ShowCellErrors = false;
		gridDetails.ShowCellToolTips = false;
		gridDetails.ShowEditingIcon = false;
		gridDetails.ShowRowErrors = false;
		gridDetails.Size = new Size(825, 283);
		gridDetails.TabIndex = 3;
		gridDetails.CellDoubleClick += new DataGridViewCellEventHandler(gridDetails_CellDoubleClick);

		// detailResID
		detailResID.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		detailResID.HeaderText = "resID";
		detailResID.Name = "detailResID";
		detailResID.ReadOnly = true;
		detailResID.Visible = false;

		// detailHwID
		detailHwID.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		detailHwID.HeaderText = "hwID";
		detailHwID.Name = "detailHwID";
		detailHwID.ReadOnly = true;
		detailHwID.Visible = false;

		// detailSwID
		detailSwID.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		detailSwID.HeaderText = "swID";
		detailSwID.Name = "detailSwID";
		detailSwID.ReadOnly = true;
		detailSwID.Visible = false;

		// detailClientImage
		detailClientImage.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		detailClientImage.HeaderText = "";
		detailClientImage.Name = "detailClientImage";
		detailClientImage.ReadOnly = true;
		detailClientImage.Resizable = DataGridViewTriState.True;
		detailClientImage.SortMode = DataGridViewColumnSortMode.Automatic;
		detailClientImage.Width = 21;

		// detailClient
		detailClient.HeaderText = "Client";
		detailClient.Name = "detailClient";
		detailClient.ReadOnly = true;
		detailClient.SortMode = DataGridViewColumnSortMode.NotSortable;

		// detailResourceImage
		detailResourceImage.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		detailResourceImage.HeaderText = "";
		detailResourceImage.Name = "detailResourceImage";
		detailResourceImage.ReadOnly = true;
		detailResourceImage.Resizable = DataGridViewTriState.True;
		detailResourceImage.SortMode = DataGridViewColumnSortMode.Automatic;
		detailResourceImage.Width = 21;

		// detailResource
		detailResource.HeaderText = "Resource";
		detailResource.Name = "detailResource";
		detailResource.ReadOnly = true;

		// detailID
		detailID.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		detailID.FillWeight = 179.6954F;
		detailID.HeaderText = "ID";
		detailID.Name = "detailID";
		detailID.ReadOnly = true;
		detailID.SortMode = DataGridViewColumnSortMode.NotSortable;
		detailID.Width = 80;

		// detailSent
		detailSent.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		detailSent.HeaderText = "Sent";
		detailSent.Name = "detailSent";
		detailSent.ReadOnly = true;
		detailSent.SortMode = DataGridViewColumnSortMode.NotSortable;

		// detailCorrect
		detailCorrect.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		detailCorrect.HeaderText = "Correct";
		detailCorrect.Name = "detailCorrect";
		detailCorrect.ReadOnly = true;
		detailCorrect.SortMode = DataGridViewColumnSortMode.NotSortable;

		// detailWrong
		detailWrong.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		detailWrong.HeaderText = "Wrong";
		detailWrong.Name = "detailWrong";
		detailWrong.ReadOnly = true;
		detailWrong.SortMode = DataGridViewColumnSortMode.NotSortable;

		// detailMissing
		detailMissing.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
		detailMissing.HeaderText = "Missing";
		detailMissing.Name = "detailMissing";
		detailMissing.ReadOnly = true;
		detailMissing.SortMode = DataGridViewColumnSortMode.NotSortable;

		// timer1
		timer1.Enabled = true;
		timer1.Interval = 1000;
		timer1.Tick += new EventHandler(timer1_Tick);

		// imageList1
		imageList1.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
		imageList1.TransparentColor = Color.Transparent;
		imageList1.Images.SetKeyName(0, "CommPort.ico");
		imageList1.Images.SetKeyName(1, "Ethernet.ico");
		imageList1.Images.SetKeyName(2, "Modem.ico");

		// UI
		AutoScaleDimensions = new SizeF(6F, 13F);
		AutoScaleMode = AutoScaleMode.Font;
		ClientSize = new Size(833, 312);
		Controls.Add(tabDifferentViews);
		Name = "UI";
		ShowInTaskbar = false;
		Text = "UI";
		FormClosing += new FormClosingEventHandler(UI_FormClosing);
		Load += new EventHandler(UI_Load);
		trayIconContectMenu.ResumeLayout(false);
		tabDifferentViews.ResumeLayout(false);
		tabInfos.ResumeLayout(false);
		((ISupportInitialize)gridClients).EndInit();
		tabResources.ResumeLayout(false);
		((ISupportInitialize)gridResources).EndInit();
		tabDetails.ResumeLayout(false);
		((ISupportInitialize)gridDetails).EndInit();
		ResumeLayout(false);
	}
}
} // end namespace FenreMex
