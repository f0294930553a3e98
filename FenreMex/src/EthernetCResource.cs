using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Security.Cryptography;
using System.Text;
namespace FenreMex
{
	/// <summary>
	/// implementa un EthernetCResource, cioe' il controllo di porte cliente di TCP/UDP/IP
	/// nell'ethernet locale.
	/// E' necessario specificare l'IP e la porta del server remoto:
	/// #<length><protocol>#length<tcp port>#length<ip address>
	/// 
	/// E' possibile specificare opzionali parametri per attivare la funzione SIMONE per
	/// il completamento automatico dell'indirizzo IP, pe rl'accesso ad apparecchiature remote
	/// e la gestione di piu' indirizzi ip per la stessa apparecchiatura.
	/// #<length><address conversion mode>#simone server url#simone port#simone userid#simone password
	/// Il primo parametro determina la modalita' di risoluzione dell'indirizzo IP; se 0, l'indirizzo
	/// operativo e' quello specificato al primo parametro come ip address; se 1, SIMONE e'
	/// attivo e stabilisce l'indirizzo operativo facendo riferimento ai parametri successivi, e
	/// ricordando lo stato del processo EthernetCResource, cosi' da evitare accessi troppo frequenti a SIMONE
	/// </summary>
	internal class EthernetCResource : Resource, IDisposable
	{
		/// <summary>
		/// stato di apertura della connessione, solo in modalita' simone
		/// </summary>
		public enum ConnectManagementStatus
		{
			/// <summary>
			/// appena messo in coda, mai attivato
			/// </summary>
			first,
			/// <summary>
			/// attivazione connessione con simone server
			/// </summary>
			startConnectSimone,
			/// <summary>
			/// attesa connessione con simone server
			/// </summary>
			waitingConnectSimone,
			/// <summary>
			/// richiesta IP remoto al simone server
			/// </summary>
			sendRequestToSimone,
			/// <summary>
			/// attesa indirizzo IP remoto dal simone server
			/// </summary>
			waitingAnswerFromSimone,
			/// <summary>
			/// chiusira della connessione con simone server
			/// </summary>
			startDisconnectSimone,
			/// <summary>
			/// attesa chiusura connessione con simone server
			/// </summary>
			waitDisconnectSimone,
			/// <summary>
			/// attivazione connessione con server remoto
			/// </summary>
			startConnect,
			/// <summary>
			/// attesa connessione con server remoto
			/// </summary>
			waitingConnect
		};
		/// <summary>
		/// modalita' di ricerca indirizzi IP
		/// </summary>
		public enum IPResolveMode
		{
			/// <summary>
			/// indirizzo IP specificato dal chiamante e fisso
			/// </summary>
			explicitIP = 0,
			/// <summary>
			/// indirizzo IP risolto da SIMONE NXT server
			/// </summary>
			Simone = 1
		};

		protected bool disposed = false;
		/// <summary>
		/// handle del socket di collegamento con il server remoto
		/// </summary>
		private System.Net.Sockets.Socket theSocket;
		/// <summary>
		///gestione receive
		/// </summary>
		const ushort RXBUFFERSIZE = 300;		// dimensione buffer parziale
		/// <summary>
		/// buffer di ricezione parziale
		/// </summary>
		private byte[] PartialRxBuffer;			// buffer parziale di ricezione
		/// <summary>
		/// buffer di ricezione totale (in + chiamate)
		/// </summary>
		private byte[] RxBuffer;				// buffer totale di ricezione
		/// <summary>
		/// data dell'ultima ricezione
		/// </summary>
		private System.DateTime LastRxTime;		// data ultima rx
		/// <summary>
		/// ID del pacchetto TCP in formato Modbus TCP, incrementato ad ogni trasmissione
		/// </summary>
		private UInt16 NextTransactionID;		// next transaction ID; 

		/// <summary>
		/// protocollo richiesto nel connect
		/// </summary>
		private ModbusProtocolVersions requiredProtocol;
		/// <summary>
		/// modalita' di risoluzione dell'indirizzo IP
		/// </summary>
		private IPResolveMode resolveMode;
		/// <summary>
		/// indirizzo IP originale
		/// </summary>
		private string originalIP;
		/// <summary>
		/// porta originale
		/// </summary>
		private UInt16 originalPort;
		/// <summary>
		/// URL del simone server
		/// </summary>
		private string simoneUrl;
		/// <summary>
		/// porta del simone server
		/// </summary>
		private UInt16 simonePort;
		/// <summary>
		/// user name sul simone server
		/// </summary>
		private string simoneUser;
		/// <summary>
		/// password sul simone server
		/// </summary>
		private string simonePwd;
		/// <summary>
		/// id della richiesta al simone server, nella forma DBQxxx
		/// dove xxx e' il millisecondo nel quale e' generata la richiesta
		/// </summary>
		private UInt16 simoneReqID;
		/// <summary>
		/// indirizzo IP risolto
		/// </summary>
		private string resolvedIP;
		/// <summary>
		/// porta risolta
		/// </summary>
		private UInt16 resolvedPort;

		/// <summary>
		/// stato di connessione
		/// </summary>
		private ConnectManagementStatus connectStatus;
		/// <summary>
		/// gestione connessione con simone server
		/// </summary>
		private System.Threading.ManualResetEvent connectDone;

		void IDisposable.Dispose()
		{
			Dispose(true);
		}

		~EthernetCResource()
		{
			Dispose(false);
		}

		// Dispose(bool disposing) executes in two distinct scenarios.
		// If disposing equals true, the method has been called directly
		// or indirectly by a user's code. Managed and unmanaged resources
		// can be disposed.
		// If disposing equals false, the method has been called by the
		// runtime from inside the finalizer and you should not reference
		// other objects. Only unmanaged resources can be disposed.
		protected virtual void Dispose(bool disposing)
		{
			// Check to see if Dispose has already been called.
			if (!this.disposed)
			{
				if (disposing)
				{
					// dispose all managed resources.
					this.theDestructor();
					GC.SuppressFinalize(this);
				}
			}
			disposed = true;
		}

		private object LockingObject = new object();
		public EthernetCResource(string name, MainThread theMain) : base(name, theMain)
		{
			typeOf = ResourceType.Ethernet;		// oggetto di tipo porta lato cliente
			supportListen = false;					// non supporta l'ascolto numero porta nel call
			supportCall = true;						// supporta il lato client con IP e numero porta
			supportListenAndCall = false;			// non supporta l'ascolto o il lato client
			theSocket = null;						// handle socket
			PartialRxBuffer = new byte[RXBUFFERSIZE]; // buffer dati ricevuti nella receive
			RxBuffer = null;						// buffer dati ricevuti nel software link
			LastRxTime = DateTime.Now;				// last Rx time-stamp
			NextTransactionID = 0;					// next transaction ID
			requiredProtocol = ModbusProtocolVersions.tcp;
			resolveMode = IPResolveMode.explicitIP;	// explicit ip by default
			originalIP = "";
			originalPort = 0;
			simoneUrl = "";
			simonePort = 0;
			simoneUser = "";
			simonePwd = "";
			simoneReqID = 0;
			resolvedIP = "";
			resolvedPort = 0;
			connectStatus = ConnectManagementStatus.first;	// stato della gestione dei comandi di connessione
			connectDone = null;						// variabile di attesa di connessione
		}

		private void theDestructor()
		{
			// chiude l'eventuale canale di comunicazione con la porta ethernet
			if (theSocket != null)
			{
				try
				{
					theSocket.Shutdown(System.Net.Sockets.SocketShutdown.Both);
					theSocket.Close();
					theSocket.Dispose();
				}
				catch (Exception)
				{
				}
			}
			LockingObject = null;
			theDistructor();
		}

		/// <summary>
		/// ConnectCallback -  porta lato cliente TCP; callback in risposta alla chiamata asincrona di BeginConnect
		/// </summary>
		/// <param name="ar"></param>
		private void ConnectCallback(IAsyncResult ar)
		{
			System.Net.Sockets.Socket tmpSocket;
			try
			{
				tmpSocket = (System.Net.Sockets.Socket)ar.AsyncState;
			}
			catch(Exception)
			{
				tmpSocket = null;
			}
			if (tmpSocket != null)
			{
				try
				{
					tmpSocket.EndConnect(ar);
				}
				catch (Exception)
				{
				}
			}
			if (connectDone != null)
			{
				connectDone.Set();
			}
		}

		/// <summary>
		/// ReadCallback - porta lato cliente TCP; callback in risposta alla chiamata asincrona di BeginReceive
		/// </summary>
		/// <param name="ar"></param>
		private static void ReadCallback(IAsyncResult ar)
		{
			EthernetCResource theResource;
			try
			{
				// Retrieve the state object and the handler socket from the asynchronous state object.
				theResource = (EthernetCResource)ar.AsyncState;
			}
			catch (Exception)
			{
				theResource = null;
			}
			if (theResource == null)
			{
				return;
			}
			System.Net.Sockets.Socket theSocket = theResource.theSocket;
			if (theSocket == null)
			{
				return;
			}
			Int32 BytesRead;

			// Read data from the remote device.
			try
			{
				BytesRead = theSocket.EndReceive(ar);
			}
			catch (Exception)
			{
				BytesRead = 0;
			}
			if (BytesRead > 0)
			{
				// record time of last received bytes
				theResource.LastRxTime = DateTime.Now;

				// There  might be more data, so store the data received so far.
				lock (theResource.LockingObject)
				{
					try
					{
						if (theResource.RxBuffer == null)
						{
							theResource.RxBuffer = new byte[BytesRead];
							Array.Copy(theResource.PartialRxBuffer, 0, theResource.RxBuffer, 0, BytesRead);
						}
						else
						{
							byte[] tmpBuffer = new byte[theResource.RxBuffer.Length + BytesRead];
							Array.Copy(theResource.RxBuffer, 0, tmpBuffer, 0, theResource.RxBuffer.Length);
							Array.Copy(theResource.PartialRxBuffer, 0, tmpBuffer, theResource.RxBuffer.Length, BytesRead);
							theResource.RxBuffer = tmpBuffer;
							tmpBuffer = null;
						}
						// notifica eventuale presenza di informazioni da gestire
						theResource.mainThread.theTrigger.Set();
					}
					catch (Exception Message)
					{
						Logger.LogError(Message.Message);
					}
				}
				// chained read
			}
			// a read of nothing is the peer's close, or the end of a socket that a reconnection replaced
			if (BytesRead > 0 && theSocket!=null && theSocket.Connected)
			{
				try
				{
					theSocket.BeginReceive(theResource.PartialRxBuffer, 0, RXBUFFERSIZE, 0, new AsyncCallback(ReadCallback), theResource);
				}
				catch (Exception)
				{
					// la porta potrebbe aver cessato di esistere nel frattempo
				}
			}
		}

		public override void Manage()
		{
			bool endManage = false;
			bool mustRelease = false;
			HardwareLink theHwRes;
			/* internal resource management, not visible to the application
			 * */
			if (status != ResourceStatus.Connected && status != ResourceStatus.DataExchanged)
			{	// nessuno scambio dati in corso: libera link, messaggi e oggetti pendenti
				CloseAllSoftwareLinks();
				RemoveAllMessages();
				SafelyRemoveObjects();
				dataManagementStatus = DataManagementStatus.idle;
			}
			if (!ResourceIsAvailable())
			{
				Status = ResourceStatus.NotAvailable;
			}
			switch(status)
			{
			case ResourceStatus.NotAvailable:
				// resource doesn't exist: periodic call to leave objects cleaned and resource in the system
				try
				{
					if (clientList.Count == 0)
					{
						// all remote demands have been closed due to timeout: due to the resource instability, the resource will be removed: it will be created again if the demand will be repeated
						toBeRemoved = true;
					}
				}
				catch (Exception)
				{
					toBeRemoved = true;
				}
				return;
			case ResourceStatus.Free:
				// the resource is not owned by any main thread, and it is now owned by this one
				// se non ci sono piu' client, chiede la rimozione della risorsa
				try
				{
					if (clientList.Count == 0)
					{
						toBeRemoved = true;
						return;
					}
				}
				catch (Exception)
				{
					toBeRemoved = true;
					return;
				}
				if (getFirstHardwareLinks(false) != null)
				{
					Status = ResourceStatus.Owning;
					return;
				}
				return;
			case ResourceStatus.Owning:
				// the IOS owns the resource - next status check is with a small delay
				mustRelease = false;
				/* gestione con locking, perche' un altra task potrebbe aver acceduto alla lista
				 * degli hwLink, portandone momentaneamente a 0 il conteggio fino al termine della
				 * proprio algoritmo di scelta
				 */
				if (getFirstHardwareLinks(false) == null)
				{	// attiva solamente il rilascio se sono trascorsi almeno 1000 msec
					if (statusTimer == null)
					{	// so per verifica che statusTimer e' diventato null per effetto di un thread
						mustRelease = true;
					}
					else
					{
						if (statusTimer.ElapsedMilliseconds > 1000)
						{
							mustRelease = true;
						}
					}
				}
				if(mustRelease)
				{
					Status = ResourceStatus.Releasing;
				}
				else
				{
					Status = ResourceStatus.Owned;
				}
				return;
			case ResourceStatus.Owned:
				// the IOS owns the resource - next status check is with a small delay
				mustRelease = false;
				/* gestione con locking, perche' un altra task potrebbe aver acceduto alla lista
				 * degli hwLink, portandone momentaneamente a 0 il conteggio fino al termine della
				 * proprio algoritmo di scelta
				 */
				theHwRes = getFirstHardwareLinks(false);
				if (theHwRes == null)
				{	// attiva solamente il rilascio se sono trascorsi almeno 100 msec
					if (statusTimer == null)
					{	// so per verifica che statusTimer e' diventato null per effetto di un thread
						mustRelease = true;
					}
					else
					{
						if (statusTimer.ElapsedMilliseconds > 100)
						{
							mustRelease = true;
						}
					}
				}
				if(mustRelease)
				{
					Status = ResourceStatus.Releasing;
				}
				if (theHwRes != null)
				{
					connectStatus = ConnectManagementStatus.first;
					Status = ResourceStatus.Connecting;
				}
				return;
			case ResourceStatus.Connecting:
				mustRelease = false;
				/* gestione con locking, perche' un altra task potrebbe aver acceduto alla lista
				 * degli hwLink, portandone momentaneamente a 0 il conteggio fino al termine della
				 * proprio algoritmo di scelta
				 */
				theHwRes = getFirstHardwareLinks(false);
				if (theHwRes == null)
				{	// la risorsa non risulta piu' attiva
					Status = ResourceStatus.RemoteDisconnected;
					return;
				}
				switch (connectStatus)
				{
				case ConnectManagementStatus.first:
					string[] strList = GetConnectionFields(theHwRes.theConfiguration[1]);
					if (strList.Length < 3)
					{
						LastError = ResourceError.WrongCallerParameters;
						Logger.LogError("Less than 3 fields in connection parameter for ETHERNET");
						mustRelease = true;
						break;
					}
					string upperStr = strList[0].ToUpper();
					if (upperStr.Equals("TCP"))
					{
						requiredProtocol = ModbusProtocolVersions.tcp;
					}
					else if (upperStr.Equals("UDP"))
					{
						requiredProtocol = ModbusProtocolVersions.udp;
					}
					else
					{
						LastError = ResourceError.ProtocolNotSupported;
						Logger.LogError("Wrong protocol in connection parameter for ETHERNET");
						mustRelease = true;
						break;
					}
					try
					{
						originalPort = Convert.ToUInt16(strList[1]);
					}
					catch (Exception)
					{
						LastError = ResourceError.WrongCallerParameters;
						Logger.LogError("Wrong tcp port in connection parameter for ETHERNET");
						mustRelease = true;
						break;
					}
					originalIP = strList[2];
					if (strList.Length == 3)
					{
						resolveMode = IPResolveMode.explicitIP;
					}
					else
					{
						if (strList.Length < 4)
						{
							LastError = ResourceError.WrongCallerParameters;
							Logger.LogError("Less than 4 fields in connection parameter for ETHERNET");
							break;
						}
						// prelevo il tipo di risoluzione ip
						try
						{
							resolveMode = (IPResolveMode)Convert.ToByte(strList[3]);
						}
						catch (Exception)
						{
							LastError = ResourceError.WrongCallerParameters;
							Logger.LogError("Wrong address conversion mode in connection parameter for ETHERNET");
							mustRelease = true;
							break;
						}
						switch (resolveMode)
						{
						case IPResolveMode.explicitIP:
							break;
						case IPResolveMode.Simone:
							if (strList.Length < 8)
							{
								LastError = ResourceError.WrongCallerParameters;
								Logger.LogError("Less than 8 fields in connection parameter for ETHERNET");
								break;
							}
							simoneUrl = strList[4];
							try
							{
								simonePort = Convert.ToUInt16(strList[5]);
							}
							catch (Exception)
							{
								LastError = ResourceError.WrongCallerParameters;
								Logger.LogError("Wrong tcp port for simone server");
								mustRelease = true;
								break;
							}
							simoneUser = strList[6];
							simonePwd = strList[7];
							break;
						default:
							LastError = ResourceError.WrongCallerParameters;
							Logger.LogError("Wrong address conversion mode in connection parameter for ETHERNET");
							mustRelease = true;
							break;
						}
					}

					// imposta i parametri per l'inizio della connessione
					resolvedIP = originalIP;
					resolvedPort = originalPort;
					switch (resolveMode)
					{
					case IPResolveMode.explicitIP:
						connectStatus = ConnectManagementStatus.startConnect;
						break;
					case IPResolveMode.Simone:
						connectStatus = ConnectManagementStatus.startConnectSimone;
						break;
					default:
						// errore gia' notificato
						connectStatus = ConnectManagementStatus.startConnect;
						break;
					}
					break;
				case ConnectManagementStatus.startConnectSimone:	// connet to simone server
					theSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork,
				    System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
					connectDone = new ManualResetEvent(false);
					try
					{	// prepara per l'attesa asincrona della connessione
						theSocket.BeginConnect(simoneUrl, simonePort, new AsyncCallback(ConnectCallback), theSocket);
					}
					catch (Exception Message)
					{
						LastError = ResourceError.Simone_NoAnswer;
						Logger.LogError("Error in BeginConnect to Simone server");
						Logger.LogError(Message.Message);
						mustRelease = true;
						break;
					}
					connectStatus = ConnectManagementStatus.waitingConnectSimone;
					break;
				case ConnectManagementStatus.waitingConnectSimone:	// attesa connessione al simone server
					 if (connectDone.WaitOne(0))
					{	// e' stato ricevuto il callback di connessione (o di errore)
						if (!theSocket.Connected)
						{	// connessione non riuscita
							LastError = ResourceError.Simone_NoAnswer;
							Logger.LogError("Cannot connect with SIMONE");
							mustRelease = true;
							break;
						}
						// da ora in poi e' possibile accedere a simone server
						connectStatus = ConnectManagementStatus.sendRequestToSimone;
					}
					break;
				case ConnectManagementStatus.sendRequestToSimone:	// send address request to simone server
					// costruisce la password nella codifica 32 esadecimali
					System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
					byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(simonePwd);
					byte[] hash = md5.ComputeHash(inputBytes);
					string pwdMD5 = "";
					for(byte i = 0; i < 16; i++)
					{
						pwdMD5 += hash[i].ToString("X2");
					}
					simoneReqID = (UInt16)DateTime.Now.Millisecond;
					string tmpString;
					tmpString = ",";
					tmpString += (simoneUser + "                               ").Substring(0, 30);	// rag.soc + blank
					tmpString += ",";
					tmpString += pwdMD5.ToLower();			// password
					tmpString += ",";
					tmpString += "01";						// tipo di richiesta (01=ip reale dell'apparecchiatura)
					tmpString += ",";
					tmpString += "1";						// tipo di apparecchiatura (1=leonardo)
					tmpString += ",";						// uint inp[3] = ser/prov
					if (originalIP.Length > 40)
					{
						tmpString += originalIP.Substring(0, 40);	// uint out[6] = indirizzo reale remoto (se modalita == 0)
					}
					else
					{
						tmpString += originalIP;
					}
					tmpString += ";";						// uint out[7] = porta reale remota (se modalita == 0)

					tmpString = "DBQ" + simoneReqID.ToString("D3") + tmpString.Length.ToString("D3") + tmpString;
					Logger.LogStatus("Sent to Simone: " + tmpString.Replace(pwdMD5.ToLower(), "********"));
					tmpString += "\r";						// terminatore
					char[] strToConvert = tmpString.ToCharArray();
					byte[] byteStr = new byte[strToConvert.Length];
					for (byte i = 0; i < strToConvert.Length; i++)
					{	// conversione necessaria in .NET
						byteStr[i] = (byte)(strToConvert[i]);
					}
					theSocket.Send(byteStr, byteStr.Length, SocketFlags.None);
					LastRxTime = DateTime.Now;
					try
					{	// prepara per l'attesa asincrona della risposta
						theSocket.BeginReceive(PartialRxBuffer, 0, RXBUFFERSIZE, 0, new AsyncCallback(ReadCallback), (object)this);
					}
					catch (Exception)
					{
						Logger.LogError("Error in BeginReceive to Simone server");
					}
					connectStatus = ConnectManagementStatus.waitingAnswerFromSimone;
					break;
				case ConnectManagementStatus.waitingAnswerFromSimone:	// read the local ip from simone server
					bool msgOk = false;
					bool ipResolved = false;
					// calcola il tempo trascorso dall'ultima ricezione del simone server
					if (RxBuffer != null)
					{
						ResourceError connectError = ResourceError.Simone_WrongAnswer;
						if (RxBuffer.Length >= 9)
						{
							char[] tmpChar = new char[RxBuffer.Length];
							for(int i = 0; i < RxBuffer.Length; i++)
							{
								tmpChar[i] = (char)RxBuffer[i];
							}
							string tmpString1 = new string(tmpChar);
							UInt16 theSize;
							try
							{
								theSize = Convert.ToUInt16(tmpString1.Substring(6, 3));
							}
							catch (Exception)
							{
								Logger.LogError("Size error in message from Simone");
								theSize = 0xFFFF;
								throw;
							}
							if (RxBuffer.Length >= theSize + 9)
							{
								Logger.LogStatus("Received to Simone: " + Encoding.Default.GetString(RxBuffer));
								msgOk = true;
								if (RxBuffer[theSize+9-1] == ';')
								{
									string[] theStrList = tmpString1.Split(new string[] { "," }, StringSplitOptions.None);
									if (theStrList[0].Substring(0, 3).Equals("DBR"))
									{
										if (theStrList[0].Substring(3, 3).Equals(simoneReqID.ToString("D3")))
										{
											Int16 result = -1;
											try
											{
												result = Convert.ToInt16(theStrList[1]);
											}
											catch (Exception)
											{
												Logger.LogError("Wrong answer type in message from Simone");
											}
											if (result == 1)
											{
												result = -1;
												try
												{
													result = Convert.ToInt16(theStrList[2]);
												}
												catch (Exception)
												{
													Logger.LogError("Wrong result code in message from Simone");
												}
												switch (result)
												{
												case 0:
													Int16 connectResult = -1;
													try
													{
														connectResult = Convert.ToInt16(theStrList[3]);
													}
													catch (Exception)
													{
														Logger.LogError("Wrong connect status in message from Simone");
													}
													switch (connectResult)
													{
													case 1:	// connected
													case 2:	// connection started
														ipResolved = true;
														resolvedIP = theStrList[4].Trim();
														try
														{
															resolvedPort = Convert.ToUInt16(theStrList[5].TrimEnd(';'));	// l'ultimo campo porta con se' il terminatore ';'
														}
														catch (Exception)
														{
															// lascia la porta originaria specificata al connect
														}
														connectError = ResourceError.None;
														break;
													case 0:
														Logger.LogError("Connect status = 0 in message from Simone");
														connectError = ResourceError.Simone_Unit_0_NotConnected;
														break;
													case 9:
														Logger.LogError("Connect status = 9 in message from Simone");
														connectError = ResourceError.Simone_Unit_0_UnknownStatus;
														break;
													default:
														Logger.LogError("Unknown Connect status in message from Simone");
														break;
													}
													break;
												case 1:
													Logger.LogError("'Access denied' in message from Simone");
													connectError = ResourceError.Simone_1_AccessDenied;
													break;
												case 2:
													Logger.LogError("'Unit not found' in message from Simone");
													connectError = ResourceError.Simone_2_UnitNotFound;
													break;
												case 3:
													Logger.LogError("'Unit cannot receive' in message from Simone");
													connectError = ResourceError.Simone_3_UnitCannotReceive;
													break;
												case 4:
													Logger.LogError("'Unit without device' in message from Simone");
													connectError = ResourceError.Simone_4_UnitWithoutDevice;
													break;
												case 5:
													Logger.LogError("'Device not found' in message from Simone");
													connectError = ResourceError.Simone_5_UnitDeviceNotFound;
													break;
												case 7:
													Logger.LogError("'DB error' in message from Simone");
													connectError = ResourceError.Simone_7_DBError;
													break;
												case 9:
													Logger.LogError("'Search error' in message from Simone");
													connectError = ResourceError.Simone_9_SearchError;
													break;
												default:
													Logger.LogError("Unknown result code in message from Simone");
													break;
												}
											}
											else
											{
												Logger.LogError("Unknown answer type in message from Simone");
											}
										}
										else
										{
											Logger.LogError("Wrong ID in message from Simone");
										}
									}
									else
									{
										Logger.LogError("Message from Simone doesn't start with DBR");
									}
								}
								else
								{
									Logger.LogError("Missing terminator ';' in message from Simone");
								}
							}
						}
						LastError = connectError;
					}
					if (!msgOk)
					{
						TimeSpan timeElapsed = DateTime.Now - LastRxTime;
						if (timeElapsed.TotalMilliseconds > 5000.0)
						{
							Logger.LogError("Timeout waiting answer from Simone server");
							msgOk = true;	// esce per timeout
						}
					}
					if (msgOk)
					{	// e' stato ricevuto il buffer di risposta: e' trascorso anche il tempo di attesa
						RxBuffer = null;
						if (ipResolved)
						{	// disconnetto dal simone server e attivita' la connessione con server remoto
							connectStatus = ConnectManagementStatus.startDisconnectSimone;
						}
						else
						{
							mustRelease = true;
						}
					}
					break;
				case ConnectManagementStatus.startDisconnectSimone:	// disconnect from simone server
					// apparentemente non serve attendere l'eventuale risposta
					try
					{
						theSocket.Shutdown(System.Net.Sockets.SocketShutdown.Both);
						theSocket.Close();
						theSocket.Dispose();
					}
					catch (Exception)
					{
					}
					connectStatus = ConnectManagementStatus.waitDisconnectSimone;
					break;
				case ConnectManagementStatus.waitDisconnectSimone:
					connectStatus = ConnectManagementStatus.startConnect;
					break;
				case ConnectManagementStatus.startConnect:
					// apre la connessione TCP o UDP
					if (requiredProtocol == ModbusProtocolVersions.tcp)
					{
						theSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork,
					    System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
					}
					else
					{
						theSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork,
					    System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp);
					}
					connectDone = new ManualResetEvent(false);
					try
					{	// prepara per l'attesa asincrona della connessione
						theSocket.BeginConnect(resolvedIP, resolvedPort, new AsyncCallback(ConnectCallback), theSocket);
					}
					catch (Exception Message)
					{
						Logger.LogError(Message.Message);
						mustRelease = true;
						break;
					}
					connectStatus = ConnectManagementStatus.waitingConnect;
					break;
				case ConnectManagementStatus.waitingConnect:	// attesa connessione al server remoto
					 if (connectDone.WaitOne(0))
					{	// e' stato ricevuto il callback di connessione (o di errore)
						if (!theSocket.Connected)
						{	// connessione non riuscita
							Logger.LogError("Cannot connect with SIMONE");
							mustRelease = true;
						}
						else
						{	// da ora in poi e' possibile accedere alla porta ethernet
							// prepara per l'attesa asincrona della risposta
							theSocket.BeginReceive(PartialRxBuffer, 0, RXBUFFERSIZE, 0, new AsyncCallback(ReadCallback), (object)this);
							Status = ResourceStatus.Connected;
							connectStatus = ConnectManagementStatus.first;
						}
					}
					break;
				}
				if(mustRelease)
				{
					Status = ResourceStatus.RemoteDisconnected;
					// IOS doesn't own the resource anymore
				}
				return;
			case ResourceStatus.Connected:
			case ResourceStatus.DataExchanged:
				if (status != ResourceStatus.DataExchanged)
				{
					if (receivedBytes != 0)
					{	// una serie sono state effettuate
						Status = ResourceStatus.DataExchanged;
					}
				}
				/* caso di disconnessione del cliente */
				if (getFirstHardwareLinks(false) == null)
				{	// gestione con locking, perche' un altra task potrebbe aver acceduto alla lista
					// degli hwLink, portandone momentaneamente a 0 il conteggio fino al termine della
					// proprio algoritmo di scelta
					Status = ResourceStatus.Disconnecting;
					return;
				}
                /* casi di disconnessione del server */
                bool isConnected = theSocket.Connected;					 // check della connessione TCP
                if (isConnected)
                {
					TimeSpan timeElapsed = DateTime.Now.Subtract(LastRxTime);
					if (timeElapsed.TotalMilliseconds > 1000)
					{
						LastRxTime = DateTime.Now;
                       	try
		                {	// questo e' l'algoritmo per il check di connessione non bloccante
							// closed only if still readable with nothing to read: the pending BeginReceive may take the bytes between Poll and Available
							isConnected = !(theSocket.Poll(1, SelectMode.SelectRead) && (theSocket.Available == 0) && theSocket.Poll(1, SelectMode.SelectRead));
		                }
		                catch (SocketException)
		                {
		                    // nulla da fare
						}
					}
                }
                if (!isConnected)
                {
   					Status = ResourceStatus.RemoteDisconnected;
					/* non svolge gli altri compiti, perche' sicuramente non ci saranno trasferimenti e non
					 * potranno essere concluse transazioni pendenti */
					return;
         		}
				endManage = false;
				while (!endManage)
				{
					endManage = true;
				switch (dataManagementStatus)
				{
				case DataManagementStatus.idle:
					currentMessageIndex = 0;
					dataManagementStatus = DataManagementStatus.searching;
					endManage = false;
					break;
				case DataManagementStatus.searching:
					// default delay: equal to the highest of all software links delays
					// default delay is overwritten if a delay is specified for this very resource
					delayMs = 5;
					if (hwLinkList != null)
					{
						foreach (HardwareLink theHwLink in hwLinkList)
						{
							if (!theHwLink.isListening)
							{
								if (delayMs < theHwLink.delayMs)
								{
									delayMs = theHwLink.delayMs;
								}
							}
						}
					}
					SafelyRemoveObjects();
					/* cicla tutti i messaggi e attiva TxRequiredTimer se il backgorund timeout e' scaduto */
					for(UInt16 i = 0; i < messageList.Count; i++)
					{
						Message m = (Message)messageList[i];
						if (m.toBeSuspended)
						{	// il messaggio e' sospeso
							// ferma e azzera il timer del messaggio in modo che il messaggio riprenda il giusto ciclo
							m.TxRequiredTimer.Reset();
						}
						else
						{	// il messaggio non e' sospeso
							if (!m.TxRequiredTimer.IsRunning)
							{
								if (!m.onBackGround)
								{	// il messaggio va ripetuto sempre, non usa il backGround timeout
									m.TxRequiredTimer.Start();
								}
								else
								{	// il messaggio va ripetuto a tempo
									if (!m.BackGroundTimer.IsRunning)
									{	// il background timeout viene attivato la prima volta che il messaggio viene accodato
										m.TxRequiredTimer.Start();
									}
									else
									{
										if (m.BackGroundTimer.ElapsedMilliseconds > m.backGroundTransmissionRate)
										{
											m.TxRequiredTimer.Start();
										}
									}
								}
							}
						}
					}
					/* set the next transaction */
					bool isToBeDone = false;

					// starts from the first message - takes the very first of the highest priority
					currentMessageIndex = 0;
					long maxThresholdMs = -1;
					UInt16 max_i = (UInt16)messageList.Count;
					for (UInt16 i = 0; i < max_i; i++)
					{
						Message tmp = (Message)messageList[i];
						if (tmp.TxRequiredTimer.IsRunning)
						{	// il messaggio e' eseguibile (non sospeso)
							long elapsedMs = tmp.TxRequiredTimer.ElapsedMilliseconds;
							if (maxThresholdMs < elapsedMs)
							{	// the priority of this message has exceeded the highest found until now
								maxThresholdMs = elapsedMs;
								isToBeDone = true;
								currentMessageIndex = i;
							}
						}
					}
					if (isToBeDone)
					{
						Message theMsg = (Message)messageList[currentMessageIndex];
						theMsg.attemptsCounter = 1;
						theMsg.BackGroundTimer.Restart();
						theMsg.TxRequiredTimer.Reset();
						dataManagementStatus = DataManagementStatus.transmit;
						endManage = false;
					}
					break;
				case DataManagementStatus.transmit:
					// build the message with increasing ID
					Message thisMsg = (Message)messageList[currentMessageIndex];
					thisMsg.setQueryBinary(NextTransactionID);
					NextTransactionID++;
					if (NextTransactionID == 65000)
					{
						NextTransactionID = 0;
					}
					// discard possible old messages
					ResourceReceive();
					receiveBuffer = new MemoryStream();
					ResourceSend(thisMsg);
					sentBytes += thisMsg.sentData.Length;
					sentMessages++;
					thisMsg.client.sentMessages++;
					((HardwareLink)thisMsg.softwareLink).sentMessages++;
					// start the response timeout
					dataManagementTimer.Restart();
					dataManagementStatus = DataManagementStatus.waitingAnswer;
					endManage = false;
					break;
				case DataManagementStatus.waitingAnswer:
					thisMsg = (Message)messageList[currentMessageIndex];
					// write what available into the receive buffer
					Byte[] tmpBuffer = ResourceReceive();
					if (tmpBuffer.Length > 0)
					{
						// if something extraordinary was received, check the reception
						receivedBytes += tmpBuffer.Length;
						receiveBuffer.Write(tmpBuffer, 0, tmpBuffer.Length);
						// message is complete if enough characters has arrived
						int answerIndex = thisMsg.isAnswerComplete(receiveBuffer);
						if (answerIndex >= 0)
						{	// the answer message is complete: analizes the received message finding a custom response
							if (thisMsg.isAnswerCorrect(receiveBuffer, (ushort)answerIndex))
							{
								thisMsg.setAnswerDefinition(receiveBuffer, (ushort)answerIndex);
								correctMessages++;
								thisMsg.client.correctMessages++;
								((HardwareLink)thisMsg.softwareLink).correctMessages++;
								dataManagementStatus = DataManagementStatus.done;
							}
							else
							{	// ME serial communication is wrong
								wrongMessages++;
								thisMsg.client.wrongMessages++;
								((HardwareLink)thisMsg.softwareLink).wrongMessages++;
								Logger.LogError(name + ": TX = " + BitConverter.ToString(thisMsg.sentData) + ": RX = " + BitConverter.ToString(receiveBuffer.ToArray()));
								thisMsg.attemptsCounter++;
								if (thisMsg.attemptsCounter > thisMsg.transmissionAttempts)
								{	// treats the error as a packet which isn't a response, since it has no meaning
									thisMsg.setAnswerError();
									dataManagementStatus = DataManagementStatus.done;
								}
								else
								{
									// re-transmit the same message
									dataManagementStatus = DataManagementStatus.transmit;
								}
							}
							endManage = false;
							break;
						}
						else if (answerIndex == -2)
						{
							receiveBuffer = new MemoryStream();
						}

					}
					if (thisMsg.toBeRemoved)
					{
						thisMsg.setAnswerError();
						dataManagementStatus = DataManagementStatus.done;
					}
					if (dataManagementTimer.ElapsedMilliseconds >= thisMsg.receptionTimeout)
					{
						if (receiveBuffer.GetBuffer().Length != 0)
						{	// ME serial communication is wrong
							wrongMessages++;
							thisMsg.client.wrongMessages++;
							((HardwareLink)thisMsg.softwareLink).wrongMessages++;
							Logger.LogError(name + ": TX = " + BitConverter.ToString(thisMsg.sentData) + ": RX = " + BitConverter.ToString(receiveBuffer.ToArray()));
						}
						else
						{	// ME serial communication lost
							missingMessages++;
							thisMsg.client.missingMessages++;
							((HardwareLink)thisMsg.softwareLink).missingMessages++;
							Logger.LogError(name + ": TX = " + BitConverter.ToString(thisMsg.sentData) + ": RX = " + BitConverter.ToString(receiveBuffer.ToArray()));
						}
						thisMsg.attemptsCounter++;
						if (thisMsg.attemptsCounter > thisMsg.transmissionAttempts)
						{
							if (receiveBuffer.GetBuffer().Length != 0)
							{
								thisMsg.setAnswerError();
							}
							else
							{
								thisMsg.setAnswerTimeout();
							}
							dataManagementStatus = DataManagementStatus.done;
						}
						else 
						{
							if (!thisMsg.toBeRemoved)
							{
								dataManagementStatus = DataManagementStatus.transmit;
							}
							else
							{
								dataManagementStatus = DataManagementStatus.done;
							}
						}
						endManage = false;
					}
					break;
				case DataManagementStatus.done:
					thisMsg = (Message)messageList[currentMessageIndex];
					if (!thisMsg.toBeRemoved)
					{
						thisMsg.client.ResourceManageMessage(this, thisMsg);
					}
					if (!thisMsg.onBackGround)
					{	// se il messaggio va rilanciato subito, rimane in lista
						messageList.Remove(thisMsg);
					}
					dataManagementStatus = DataManagementStatus.delay;
					dataManagementTimer.Restart();
					endManage = false;
					break;
				case DataManagementStatus.delay:
					if (dataManagementTimer.ElapsedMilliseconds >= delayMs)
					{
						dataManagementStatus = DataManagementStatus.searching;
						endManage = false;
					}
					break;
						}
				}
				return;
			case ResourceStatus.Disconnecting:
				// close the asynchronous resource
				try
				{
					theSocket.Shutdown(System.Net.Sockets.SocketShutdown.Both);
					theSocket.Close();
					theSocket.Dispose();
				}
				catch (Exception)
				{
				}
				Status = ResourceStatus.Disconnected;
				return;
			case ResourceStatus.Disconnected:
				/* gestione con locking, perche' un altra task potrebbe aver acceduto alla lista
				 * degli hwLink, portandone momentaneamente a 0 il conteggio fino al termine della
				 * proprio algoritmo di scelta
				 */
				theHwRes = getFirstHardwareLinks(false);
				if ((theHwRes == null) || (statusTimer.ElapsedMilliseconds >= 1000))
				{
					Status = ResourceStatus.Owned;
				}
				return;
			case ResourceStatus.Releasing:	// release owning of the resource (n.b: resource management doesn't continue after delay)
				// PROBLEMA: getFirstHardwareLinks e CloseHardwareLink possono alterare la struttura hwLinkList
				try
				{
					foreach (HardwareLink theHwRes1 in hwLinkList)
					{
						CloseHardwareLink(theHwRes1.client, theHwRes1.ID);
					}
				}
				catch (Exception)
				{
				}
				// notifies that IOS doesn't own the resource
				try
				{
					if (hwLinkList.Count == 0)
					{
						endManage = true;
					}
				}
				catch (Exception)
				{
					endManage = true;
				}
				if (endManage)
				{
					Status = ResourceStatus.NotOwned;
				}
				break;
			case ResourceStatus.NotOwned:
				Status = ResourceStatus.Free;
				try
				{
					while (clientList.Count > 0)
					{
						Client theClient = (Client)clientList[0];
						clientList.Remove(theClient);
						NotiFyStatusToClients();
					}
				}
				catch (Exception)
				{
				}
				return;
			case ResourceStatus.Listening:
			case ResourceStatus.RemoteConnected:
				status = ResourceStatus.Free;
				return;
			case ResourceStatus.RemoteDisconnected:
				// the next connection opens a socket of its own
				theSocket?.Close();
				/* chiude tutte le richieste aperte da iOpenRead che sono in attesa di dati */
				try
				{
					foreach (HardwareLink theHwRes1 in hwLinkList)
					{
						if (!theHwRes1.isListening)
							CloseHardwareLink(theHwRes1.client, theHwRes1.ID);
					}
				}
				catch (Exception)
				{
				}
				Status = ResourceStatus.Owned;
				return;
			default:
				return;
			}
		}


		/// <summary>
		/// ExtractConnectionFields - estrae i parametri di connessione dalla stringa complessiva
		/// </summary>
		/// <param name="connectionString"></param>
		/// <returns></returns>
		public static string[] GetConnectionFields(string connectionString)
		{
			// la versione standard generica prevede solo il separatore
			string[] strList = connectionString.Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
			if (strList.Length == 0)
			{
				return strList;
			}
			// altrimenti prosegue per la versione esadecimale
			string upperStr = strList[0].ToUpper();
			if (upperStr.StartsWith("TCP") || upperStr.StartsWith("UDP"))
			{
				return strList;
			}
			// la versione esadecimale richiamata da Priveno Explorer prevede il separatore ed i caratteri della lunghezza
			List<string> theList = new List<string>();
			int pos1 = 0;
			for (; ; )
			{
				int posFound = connectionString.IndexOf("#", pos1);
				if ((posFound < pos1) || (posFound > pos1))
					break;
				pos1 = posFound;
				pos1++;
				if (connectionString.Length < (pos1 + 2))
					break;
				string strNum = connectionString.Substring(pos1, 2);
				pos1 += 2;
				int num1 = 0;
				if (! int.TryParse(strNum, out num1))
					break;
				if (connectionString.Length < (pos1 + num1))
					break;
				string thisStr = connectionString.Substring(pos1, num1);
				pos1 += num1;
				theList.Add(thisStr);
			}
			return theList.ToArray();
		}

		/// <summary>
		/// GetConnectionField - prepara una stringa da inserire in un parametro di connessione
		/// </summary>
		/// <param name="field"></param>
		/// <returns></returns>
		public static string GetConnectionField(string field)
		{
			return "#" + field.Length.ToString("00") + field;
		}
		public override string ShowOptionDialog(string properties, uint handle)
		{
			return properties;
		}

		public override string GetConnectionInfos()
		{
			return resolvedIP + ":" + resolvedPort.ToString();
		}

		public bool ResourceIsAvailable()
		{
			if (mainThread.theEthernetOSList != null)
			{
				if (mainThread.theEthernetOSList.Count > 0)
				{
					return true;
				}
			}
			return false;
		}
		public void ResourceSend(Message message)
		{
			if (theSocket == null)
			{
				LastError = ResourceError.Unavailable;
				return;
			}
			if (!theSocket.Connected)
			{
				LastError = ResourceError.NotConnected;
				return;
			}
			try
			{
				if (Properties.Settings.Default.logData != 0)
				{	// log abilitato
					Logger.LogStatus(name + "(" + resolvedIP + ":" + resolvedPort.ToString()  + ") - TX - " + Logger.ByteArrayToHexString(message.sentData));
				}
				theSocket.Send(message.sentData, message.sentData.Length, SocketFlags.None);
			}
			catch (Exception Message)
			{
				Logger.LogError(Message.Message);
			}
		}
		/// <summary>
		/// ResourceReceive
		/// </summary>
		/// <returns>
		/// empty buffer - if no data are present on system port or if an exception has occured
		/// not empty buffer - if some data have arrived, even if the total message is not complete
		/// the buffer is cleared after reading
		/// </returns>
		public byte[] ResourceReceive()
		{
			if (theSocket == null)
			{
				LastError = ResourceError.Unavailable;
				return new byte[0];
			}
			if (!theSocket.Connected)
			{
				LastError = ResourceError.NotConnected;
				return new byte[0];
			}
			lock (LockingObject)
			{
				try
				{
					if (RxBuffer == null)
					{
						return new byte[0];
					}
					byte[] newBuffer = new byte[RxBuffer.Length];
					Array.Copy(RxBuffer, 0, newBuffer, 0, RxBuffer.Length);
					RxBuffer = null;
					if (Properties.Settings.Default.logData != 0)
					{	// log abilitato
						Logger.LogStatus(name + "(" + resolvedIP + ":" + resolvedPort.ToString() + ") - RX - " + Logger.ByteArrayToHexString(newBuffer));
					}
					return newBuffer;
				}
				catch (Exception Message)
				{
					Logger.LogError(Message.Message);
					return new byte[0];
				}
			}
		}
	}
}
