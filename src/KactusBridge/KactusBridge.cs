using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;

namespace KactusBridge {
	/// <summary>
	/// Guid and ProgId are what COM clients bind to, so changing either breaks callers that are
	/// already registered. AutoDual exposes every public method of this class to COM, including the
	/// Midas.IAppServer ones.
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("798D857B-710E-4CE3-81B5-655839FFD620")]
	[ProgId("KNmReemdBD.KNmReemd")]
	public class ServerProxy : IServerProxy, Midas.IAppServer, IDisposable {
		/// <summary>
		/// This stays null until Set_Appserver runs. A remote call made before that throws
		/// NullReferenceException, and the general catch turns it into a COMException.
		/// </summary>
		private ServiceReference.IProxyService canal;
		/// <summary>
		/// Returned to the caller on timeouts, and in some methods on communication failures, in
		/// place of the exception's own message.
		/// </summary>
		private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
		/// <summary>
		/// The last login payload, kept so InicializaServer can replay the login on a new channel.
		/// </summary>
		private object g_data_in;
		private object g_data_out;
		private string g_Txterror;
		/// <summary>
		/// Server and port from the last Set_Appserver call, reused when the channel is rebuilt.
		/// </summary>
		private string g_servidor;
		private string g_puerto;
		public ServerProxy() {
		}

		/// <summary>
		/// Rebuilds the channel and repeats the login with the saved payload. The contract requires
		/// a session, so a new channel has no login until this runs. If ProgramLogin returns 1,
		/// which also covers a second communication or timeout failure, this throws a COMException
		/// carrying the login error text.
		/// </summary>
		private void InicializaServer() {
			Set_Appserver(g_servidor, g_puerto);
			if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) {
				throw new COMException(g_Txterror);
			}
		}

		/// <summary>
		/// Stores the endpoint before building the channel so InicializaServer can rebuild it
		/// later.
		/// </summary>
		public void Set_Appserver(string servidor, string puerto) {
			g_servidor = servidor;
			g_puerto = puerto;
			canal = new ServiceWrapper<ServiceReference.IProxyService>(servidor, puerto).Channel;
		}

		/// <summary>
		/// A communication failure or timeout leads to one reconnect and one repeat of the call. An
		/// exception thrown by the repeat or by InicializaServer is not caught by the sibling catch
		/// clauses, so it reaches the caller unwrapped.
		/// </summary>
		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData) {
			object LoRetorno;

			try {
				LoRetorno = canal.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

				// A null result is returned as DBNull.Value, which COM receives as a Null variant
				// rather than Empty.
				if (LoRetorno == null) {
					return DBNull.Value;
				} else {
					return LoRetorno;
				}
			} catch (FaultException exception) {
				throw new COMException(exception.Message);
			} catch (CommunicationException) {
				// Se esta accediendo al WCF, si el ello el caso se reinicializa el constructor y se llama
				// al servicio de inicio de session con los parametros originales, con la esperanza que el
				// WCF este arriba y funcionando clean, luego se hace la llamada nuevamente.
				InicializaServer();
				// The repeat sets ErrorCount and OwnerData again, so the caller sees only the
				// values from the second call.
				LoRetorno = canal.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

				if (LoRetorno == null) {
					return DBNull.Value;
				} else {
					return LoRetorno;
				}
			} catch (TimeoutException) {
				InicializaServer();
				LoRetorno = canal.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

				if (LoRetorno == null) {
					return DBNull.Value;
				} else {
					return LoRetorno;
				}
			} catch (Exception exception) {
				throw new COMException(exception.GetType().FullName + exception.Message);
			}
		}
		/// <summary>
		/// The contract takes Params as a ref object[], so a scalar is wrapped in a one-element
		/// array. For example, Params = 5 gives [5], DBNull gives [""] and null gives [null].
		/// </summary>
		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData) {
			object LoRetorno;
			object[] lParams;
			// Corrige parametros de paso y luego los pasa dentro de un arreglo de objetos al wcf.
			if (CommandText == null) {
				// A null CommandText is sent as an empty string.
				CommandText = "";
			}

			if (Params is System.DBNull) {
				Params = "";
			}

			if (Params is Object[]) {
				lParams = (Object[])Params;
			} else {
				lParams = new object[1];
				lParams[0] = Params;
			}
			try {
				LoRetorno = canal.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lParams, ref OwnerData);
				// Params is reset to "" after the call, so values the service writes back into
				// lParams never reach the caller.
				Params = "";
				return LoRetorno;
			} catch (FaultException exception) {
				throw new COMException(exception.Message);
			} catch (CommunicationException) {
				// Se esta accediendo al WCF, si el ello el caso se reinicializa el constructor y se llama
				// al servicio de inicio de session con los parametros originales, con la esperanza que el
				// WCF este arriba y funcionando clean, luego se hace la llamada nuevamente.
				InicializaServer();
				LoRetorno = canal.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lParams, ref OwnerData);
				Params = "";
				return LoRetorno;
			} catch (TimeoutException) {
				InicializaServer();
				LoRetorno = canal.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lParams, ref OwnerData);
				Params = "";
				return LoRetorno;
			} catch (Exception exception) {
				throw new COMException(exception.GetType().FullName + exception.Message);
			}
		}

		/// <summary>
		/// Data must be DBNull or an object array, and DBNull becomes [""]. The cast runs before
		/// the try, so any other type escapes as an InvalidCastException that is not wrapped.
		/// </summary>
		public object AS_DataRequest(string ProviderName, object Data) {
			object[] lData;

			if (!(Data is System.DBNull)) {
				lData = (Object[])Data;
			} else {
				lData = new object[1];
				lData[0] = "";
			}
			try {
				return canal.AS_DataRequest(ProviderName, lData);
			} catch (FaultException exception) {
				throw new COMException(exception.Message);
			} catch (CommunicationException) {
				// Se esta accediendo al WCF, si el ello el caso se reinicializa el constructor y se llama
				// al servicio de inicio de session con los parametros originales, con la esperanza que el
				// WCF este arriba y funcionando clean, luego se hace la llamada nuevamente.
				InicializaServer();
				return canal.AS_DataRequest(ProviderName, lData);
			} catch (TimeoutException exception) {
				// A timeout here is not retried. The caller gets the exception type name followed
				// by the inactivity text.
				throw new COMException(exception.GetType().FullName + Message);
			} catch (Exception exception) {
				throw new COMException(exception.GetType().FullName + exception.Message);
			}
		}

		public object AS_GetProviderNames() {
			try {
				return canal.AS_GetProviderNames();
			} catch (FaultException exception) {
				throw new COMException(exception.Message);
			} catch (CommunicationException) {
				// Se esta accediendo al WCF, si el ello el caso se reinicializa el constructor y se llama
				// al servicio de inicio de session con los parametros originales, con la esperanza que el
				// WCF este arriba y funcionando clean, luego se hace la llamada nuevamente.
				InicializaServer();
				return canal.AS_GetProviderNames();
			} catch (TimeoutException exception) {
				throw new COMException(exception.GetType().FullName + Message);
			} catch (Exception exception) {
				throw new COMException(exception.GetType().FullName + exception.Message);
			}
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData) {
			try {
				return canal.AS_GetParams(ProviderName, ref OwnerData);
			} catch (FaultException exception) {
				throw new COMException(exception.Message);
			} catch (CommunicationException) {
				// Se esta accediendo al WCF, si el ello el caso se reinicializa el constructor y se llama
				// al servicio de inicio de session con los parametros originales, con la esperanza que el
				// WCF este arriba y funcionando clean, luego se hace la llamada nuevamente.
				InicializaServer();
				return canal.AS_GetParams(ProviderName, ref OwnerData);
			} catch (TimeoutException exception) {
				throw new COMException(exception.GetType().FullName + Message);
			} catch (Exception exception) {
				throw new COMException(exception.GetType().FullName + exception.Message);
			}
		}
		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) {
			try {
				return canal.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			} catch (FaultException exception) {
				throw new COMException(exception.Message);
			} catch (CommunicationException) {
				// Se esta accediendo al WCF, si el ello el caso se reinicializa el constructor y se llama
				// al servicio de inicio de session con los parametros originales, con la esperanza que el
				// WCF este arriba y funcionando clean, luego se hace la llamada nuevamente.
				InicializaServer();
				return canal.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			} catch (TimeoutException exception) {
				throw new COMException(exception.GetType().FullName + Message);
			} catch (Exception exception) {
				throw new COMException(exception.GetType().FullName + exception.Message);
			}
		}

		/// <summary>
		/// No failure is retried here. A communication error keeps its own message instead of the
		/// inactivity text.
		/// </summary>
		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) {
			try {
				canal.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
			} catch (FaultException exception) {
				throw new COMException(exception.Message);
			} catch (CommunicationException exception) {
				throw new COMException(exception.Message);
			} catch (TimeoutException exception) {
				throw new COMException(exception.GetType().FullName + Message);
			} catch (Exception exception) {
				throw new COMException(exception.GetType().FullName + exception.Message);
			}
		}

		/// <summary>
		/// InicializaServer treats a result of 1 as a failed login.
		/// </summary>
		public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError) {
			try {
				// Saved before the cast and the call, so even a failed login leaves this payload
				// for later replays.
				g_data_in = p_data_in;
				object[] pDataIN = (object[])p_data_in;
				object[] pDataOUT;
				int liResult = canal.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
				p_data_out = pDataOUT;
				return liResult;
			} catch (FaultException exception) {
				// FaultException corresponde a excepciones del WCF - Propias del servicio
				throw new COMException(exception.Message);
			} catch (CommunicationException exception) {
				// CommunicationException cuando el WCF decide terminar la session por TIEMPO de inactividad
				p_data_out = 0;
				// Communication and timeout failures return 1 with the message instead of
				// throwing, so InicializaServer can report them. In that case p_data_out is a
				// boxed 0, not an array.
				p_txtError = exception.Message;
				return 1;
			} catch (TimeoutException exception) {
				// TimeoutException cuando el WCF decide terminar la session por TIEMPO de inactividad
				p_data_out = 0;
				p_txtError = exception.Message;
				return 1;
			} catch (Exception exception) {
				// General Exception
				throw new COMException(exception.Message);
			}
		}

		/// <summary>
		/// DBNull becomes [""] before the call. Any other non-array input fails its cast outside
		/// the try and is not wrapped.
		/// </summary>
		public int Generic(object pDataIN, out object pDataOUT) {
			// cambia to DBNull a string vacio ojo!
			object[] lDataIN;
			if (pDataIN is DBNull) {
				lDataIN = new object[1];
				lDataIN[0] = "";
			} else {
				lDataIN = (Object[])pDataIN;
			}
			try {
				object[] lDataOUT;
				int liResult = canal.Generic(lDataIN, out lDataOUT);
				pDataOUT = lDataOUT;
				return liResult;
			} catch (FaultException exception) {
				// FaultException corresponde a excepciones del WCF - Propias del servicio
				throw new COMException(exception.Message);
			} catch (CommunicationException exception) {
				// There is no reconnect here. The failure is reported with the inactivity text.
				throw new COMException(exception.GetType().FullName + Message); 
			} catch (TimeoutException exception) {
				// TimeoutException cuando el WCF decide terminar la session por TIEMPO de inactividad
				throw new COMException(exception.GetType().FullName + Message);
			} catch (Exception exception) {
				// General Exception
				throw new COMException(exception.GetType().FullName + exception.Message);
			}
		}

		public DateTime BuscarFechaServidor() {
			try {
				return canal.BuscarFechaServidor();
			} catch (FaultException exception) {
				throw new COMException(exception.Message);
			} catch (CommunicationException exception) {
				// From here on, the type name and the message are joined with two spaces.
				throw new COMException(exception.GetType().FullName + "  " + Message); 
			} catch (TimeoutException exception) {
				throw new COMException(exception.GetType().FullName + "  " + Message);
			} catch (Exception exception) {
				throw new COMException(exception.GetType().FullName + "  " + exception.Message);
			}
		}

		public void ActualizarSalidas(string pStCodProg) {
			try {
				canal.ActualizarSalidas(pStCodProg);
			} catch (FaultException exception) {
				throw new COMException(exception.Message);
			} catch (CommunicationException exception) {
				throw new COMException(exception.GetType().FullName + "  " + Message);
			} catch (TimeoutException exception) {
				throw new COMException(exception.GetType().FullName + "  " + Message);
			} catch (Exception exception) {
				throw new COMException(exception.GetType().FullName + "  " + exception.Message);
			}
		}

		public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT) {
			try {
				object[] lArrPrograma = (Object[])pArrPrograma;
				object[] lDataOUT;
				canal.BuscarPathProgramaArreglo(lArrPrograma, pStParams, pStTipUsua, pStCodUsua, out lDataOUT);
				pDataOUT = lDataOUT;

			} catch (FaultException exception) {
				throw new COMException(exception.Message);
			} catch (CommunicationException exception) {
				throw new COMException(exception.GetType().FullName + "  " + Message);
			} catch (TimeoutException exception) {
				throw new COMException(exception.GetType().FullName + "  " + Message);
			} catch (Exception exception) {
				throw new COMException(exception.GetType().FullName + "  " + exception.Message);
			}
		}

		public int GenerarRMT(object pDataIN) {
			try {
				object[] lDataIN = (Object[])pDataIN;
				return canal.GenerarRMT(lDataIN);
			} catch (FaultException exception) {
				throw new COMException(exception.Message);
			} catch (CommunicationException exception) {
				throw new COMException(exception.GetType().FullName + "  " + Message);
			} catch (TimeoutException exception) {
				throw new COMException(exception.GetType().FullName + "  " + Message);
			} catch (Exception exception) {
				throw new COMException(exception.GetType().FullName + "  " + exception.Message);
			}
		}

		public void AsignaEmpresa(object pDataIN) {
			try {
				object[] lDataIN = (Object[])pDataIN;
				canal.AsignaEmpresa(lDataIN);
			} catch (FaultException exception) {
				throw new COMException(exception.Message);
			} catch (CommunicationException exception) {
				throw new COMException(exception.GetType().FullName + "  " + Message);
			} catch (TimeoutException exception) {
				throw new COMException(exception.GetType().FullName + "  " + Message);
			} catch (Exception exception) {
				throw new COMException(exception.GetType().FullName + "  " + exception.Message);
			}
		}

		public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError) {
			object[] lDataIN, lDataOUT;
			int liResult;
			try {
				lDataIN = (Object[])pDataIN;
				liResult = canal.EjecutarSQL(lDataIN, out lDataOUT, out pStError);
				pDataOUT = lDataOUT;
				return liResult;
			} catch (FaultException exception) {
				throw new COMException(exception.Message);
			} catch (CommunicationException) {
				// Se esta accediendo al WCF, si el ello el caso se reinicializa el constructor y se llama
				// al servicio de inicio de session con los parametros originales, con la esperanza que el
				// WCF este arriba y funcionando clean, luego se hace la llamada nuevamente.
				InicializaServer();
				// The cast is repeated after the reconnect. pDataIN has not changed, so it yields
				// the same array.
				lDataIN = (Object[])pDataIN;
				liResult = canal.EjecutarSQL(lDataIN, out lDataOUT, out pStError);
				pDataOUT = lDataOUT;
				return liResult;
			} catch (TimeoutException) {
				InicializaServer();
				lDataIN = (Object[])pDataIN;
				liResult = canal.EjecutarSQL(lDataIN, out lDataOUT, out pStError);
				pDataOUT = lDataOUT;
				return liResult;
			} catch (Exception exception) {
				throw new COMException(exception.GetType().FullName + "  " + exception.Message);
			}
		}

		void OnChannelFaulted(object sender, EventArgs e) {
		}

		#region IDisposable Members
		/// <summary>
		/// Close throws on a faulted channel, so a faulted channel is aborted instead. The casts
		/// require the channel object to implement IClientChannel.
		/// </summary>
		public void Dispose() {
			if (canal != null) {
				if (((IClientChannel)canal).State == CommunicationState.Faulted) {
					((IClientChannel)canal).Abort();
				} else {
					((IClientChannel)canal).Close();
				}
			}
		}
		#endregion
	}

	/// Interfaz para hacerlo visible para por COM (Interoperabilidad)
	[ComVisible(true)]
	[Guid("242B4DA6-DF5B-487B-9AB3-DAF2A2B94998")]
	public interface IServerProxy {
		// Métodos propietario de la clase.
		void Set_Appserver(string servidor, string puerto);
		/// <summary>
		/// Only the members outside Midas.IAppServer are declared here. COM identifies this
		/// interface by its Guid, so the Guid must stay fixed.
		/// </summary>
		int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
		int Generic(object pDataIN, out object pDataOUT);
		DateTime BuscarFechaServidor();
		void ActualizarSalidas(string pStCodProg);
		void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
		int GenerarRMT(object pDataIN);
		void AsignaEmpresa(object pDataIN);
		int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
	}
}
