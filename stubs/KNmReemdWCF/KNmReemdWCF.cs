// Stand-in del servidor de aplicaciones Kactus (servicio IKNmReemdWCF), que no se puede tener aqui.
// Responde con lo que recibe, detras del usuario de la sesion: no imita las reglas de negocio de Kactus.
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusBridge.ServiceReference;

namespace KNmReemdWCF {
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
	public class Servicio : IProxyService {
		private string usuario;
		private string empresa;

		public static ServiceHost Abrir(int puerto) {
			ServiceHost host = new ServiceHost(typeof(Servicio));
			host.AddServiceEndpoint(typeof(IProxyService), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + puerto + "/KNmReemdWCF");
			host.Open();
			return host;
		}

		public static void Main(string[] args) {
			int puerto = args.Length > 0 ? int.Parse(args[0]) : 8523;
			Abrir(puerto);
			Console.WriteLine("KNmReemdWCF escuchando en net.tcp://localhost:" + puerto + "/KNmReemdWCF");
			Thread.Sleep(Timeout.Infinite);
		}

		// Usuario (y empresa asignada) de la sesion; sin sesion iniciada no se atiende la llamada.
		private string Sesion() {
			if (usuario == null) {
				throw new FaultException("Sesion no iniciada");
			}
			return empresa == null ? usuario : usuario + "@" + empresa;
		}

		private string Eco(params object[] partes) {
			return Sesion() + "|" + string.Join("|", partes);
		}

		public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError) {
			if (pDataIN.Length < 2 || string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string)) {
				pDataOUT = new object[0];
				pStError = "Usuario o clave vacios";
				return 1;
			}
			usuario = (string)pDataIN[0];
			pDataOUT = new object[] { usuario };
			pStError = "";
			return 0;
		}

		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData) {
			Sesion();
			if (Delta == null || "".Equals(Delta)) {
				ErrorCount = 1;
				return "Sin cambios para " + ProviderName;
			}
			ErrorCount = 0;
			return null;
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData) {
			RecsOut = Params.Length;
			return Eco(ProviderName, CommandText, string.Join(",", Params));
		}

		public object AS_DataRequest(string ProviderName, object[] Data) {
			return Eco(ProviderName, string.Join(",", Data));
		}

		public object AS_GetProviderNames() {
			return Sesion();
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData) {
			OwnerData = Eco(OwnerData);
			return Eco(ProviderName);
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) {
			return Eco(ProviderName, Row, RequestType);
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) {
			Params = Eco(ProviderName, CommandText, Params);
		}

		public int Generic(object[] pDataIN, out object[] pDataOUT) {
			pDataOUT = new object[] { Sesion() }.Concat(pDataIN).ToArray();
			return 0;
		}

		public DateTime BuscarFechaServidor() {
			Sesion();
			return DateTime.Now;
		}

		public void ActualizarSalidas(string pStCodProg) {
			Sesion();
			if (string.IsNullOrEmpty(pStCodProg)) {
				throw new FaultException("Codigo de programa vacio");
			}
		}

		public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT) {
			pDataOUT = new object[] { Sesion() }.Concat(pArrPrograma).Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
		}

		public int GenerarRMT(object[] pDataIN) {
			Sesion();
			return pDataIN.Length;
		}

		public void AsignaEmpresa(object[] pDataIN) {
			Sesion();
			empresa = (string)pDataIN[0];
		}

		public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError) {
			string sesion = Sesion();
			if (pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string)) {
				pDataOUT = new object[0];
				pStError = "Sentencia SQL vacia";
				return 1;
			}
			pDataOUT = new object[] { sesion, pDataIN[0] };
			pStError = "";
			return 0;
		}
	}
}
