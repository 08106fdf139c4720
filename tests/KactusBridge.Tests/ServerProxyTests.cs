/*
 * Runs ServerProxy against the in-process echo server, so each assertion checks that arguments
 * reach the server and that replies come back in the expected shape. The constructor finds a free
 * loopback port, opens the server there and points the proxy at it, and Dispose closes both. The
 * server keeps the logged-in user per session, so Reiniciar drops that session. This lets tests
 * check how the proxy logs in again or reports failure as COMException. Replies read as the
 * session user followed by the arguments joined with '|', which is what the expected strings spell
 * out.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmReemdWCF;
using Xunit;

namespace KactusBridge.Tests {
	// Cada prueba abre el stand-in del servidor en su propio puerto y usa ServerProxy como el cliente Kactus.
	public class ServerProxyTests : IDisposable {
		private int puerto;
		private ServiceHost host;
		private ServerProxy proxy = new ServerProxy();

		public ServerProxyTests() {
			// Port 0 makes the OS pick a free port, and stopping the listener releases it so
			// Servicio.Abrir can bind it.
			TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
			libre.Start();
			puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
			libre.Stop();
			host = Servicio.Abrir(puerto);
			proxy.Set_Appserver("localhost", puerto.ToString());
		}

		public void Dispose() {
			proxy.Dispose();
			host.Close();
		}

		/// <summary>
		/// Always logs in as "ana"; an empty key makes the server return 1.
		/// </summary>
		private int Ingresar(string clave, out object datos, out string error) {
			return proxy.ProgramLogin(new object[] { "ana", clave }, out datos, out error);
		}

		private void Ingresar() {
			object datos;
			string error;
			Ingresar("clave", out datos, out error);
		}

		/// <summary>
		/// Closing the host ends every session, and the new host starts with no logged-in user.
		/// </summary>
		private void Reiniciar() {
			host.Close();
			host = Servicio.Abrir(puerto);
		}

		/// <summary>
		/// Packs the reply, the record count and the returned params into one "reply#count#params"
		/// string, so one Equal checks all three.
		/// </summary>
		private object Registros(object parametros, string comando) {
			int registros;
			object owner = null;
			return proxy.AS_GetRecords("EMPLEADOS", -1, out registros, 0, comando, ref parametros, ref owner) + "#" + registros + "#" + parametros;
		}

		[Fact]
		public void ProgramLogin_DevuelveLosDatosOElErrorDelServidor() {
			object datos;
			string error;
			Assert.Equal(1, Ingresar("", out datos, out error));
			Assert.Equal("Usuario o clave vacios", error);
			Assert.Equal(0, Ingresar("clave", out datos, out error));
			Assert.Equal(new object[] { "ana" }, (object[])datos);
			Reiniciar();
			// The proxy's old connection died with the restart, and ProgramLogin reports that as 1
			// with a non-empty error instead of throwing.
			Assert.Equal(1, Ingresar("clave", out datos, out error));
			Assert.NotEmpty(error);
		}

		[Fact]
		public void AS_GetRecords_EnviaLosParamsComoArregloYLosDejaVacios() {
			Ingresar();
			// DBNull reaches the server as a one-element array that prints empty, so the count is
			// 1. The params come back empty.
			Assert.Equal("ana|EMPLEADOS|select|#1#", Registros(DBNull.Value, "select"));
			// A single value 7 is wrapped into a one-element array, and the null command joins as
			// empty, giving the double '|'.
			Assert.Equal("ana|EMPLEADOS||7#1#", Registros(7, null));
			Assert.Equal("ana|EMPLEADOS|select|a,2#2#", Registros(new object[] { "a", 2 }, "select"));
		}

		[Fact]
		public void AS_ApplyUpdates_DevuelveDBNullOElError() {
			Ingresar();
			int errores;
			object owner = null;
			// The server returns null for a non-empty delta, and the proxy hands that back as
			// DBNull.Value.
			Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates("EMPLEADOS", new byte[] { 1 }, 0, out errores, ref owner));
			Assert.Equal(0, errores);
			Assert.Equal("Sin cambios para EMPLEADOS", proxy.AS_ApplyUpdates("EMPLEADOS", "", 0, out errores, ref owner));
			Assert.Equal(1, errores);
		}

		[Fact]
		public void LlamadasDataSnap_LlevanArgumentosYTraenRespuestas() {
			Ingresar();
			object owner = "o", parametros = "p";
			Assert.Equal("ana|EMPLEADOS|a,1", proxy.AS_DataRequest("EMPLEADOS", new object[] { "a", 1 }));
			// DBNull data joins to nothing, leaving a trailing '|'.
			Assert.Equal("ana|EMPLEADOS|", proxy.AS_DataRequest("EMPLEADOS", DBNull.Value));
			Assert.Equal("ana", proxy.AS_GetProviderNames());
			Assert.Equal("ana|EMPLEADOS", proxy.AS_GetParams("EMPLEADOS", ref owner));
			// OwnerData is echoed back through the ref argument, so owner becomes "ana|o".
			Assert.Equal("ana|o", owner);
			Assert.Equal("ana|EMPLEADOS|fila|2", proxy.AS_RowRequest("EMPLEADOS", "fila", 2, ref owner));
			proxy.AS_Execute("EMPLEADOS", "update", ref parametros, ref owner);
			Assert.Equal("ana|EMPLEADOS|update|p", parametros);
		}

		[Fact]
		public void LlamadasKactus_LlevanArgumentosYTraenRespuestas() {
			Ingresar();
			object salida;
			string error;
			Assert.Equal(0, proxy.Generic(new object[] { "a", 1 }, out salida));
			Assert.Equal(new object[] { "ana", "a", 1 }, (object[])salida);
			proxy.Generic(DBNull.Value, out salida);
			Assert.Equal(new object[] { "ana", "" }, (object[])salida);
			Assert.InRange(proxy.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
			proxy.ActualizarSalidas("NM001");
			proxy.BuscarPathProgramaArreglo(new object[] { "NM001" }, "p", "t", "u", out salida);
			Assert.Equal(new object[] { "ana", "NM001", "p", "t", "u" }, (object[])salida);
			Assert.Equal(2, proxy.GenerarRMT(new object[] { "a", "b" }));
			proxy.AsignaEmpresa(new object[] { "E1" });
			Assert.Equal(0, proxy.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
			// After AsignaEmpresa the session user reads "ana@E1".
			Assert.Equal(new object[] { "ana@E1", "select 1" }, (object[])salida);
			Assert.Equal(1, proxy.EjecutarSQL(new object[] { "" }, out salida, out error));
			Assert.Equal("Sentencia SQL vacia", error);
		}

		[Fact]
		public void TrasReiniciarElServidor_AS_GetRecordsIngresaDeNuevoYGenericAvisa() {
			Ingresar();
			proxy.AsignaEmpresa(new object[] { "E1" });
			Reiniciar();
			// The proxy logs in again by itself after the restart. The reply shows plain "ana", so
			// the company set before the restart is lost.
			Assert.Equal("ana|EMPLEADOS|select|a#1#", Registros(new object[] { "a" }, "select"));
			Reiniciar();
			object salida;
			// After a second restart, Generic does not log in again. It throws with the proxy's
			// inactivity message.
			COMException e = Assert.Throws<COMException>(() => proxy.Generic(new object[] { "a" }, out salida));
			Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
		}

		[Fact]
		public void TrasReiniciarElServidor_ElIngresoRechazadoLlegaComoCOMException() {
			object datos;
			string error;
			Ingresar("", out datos, out error);
			Reiniciar();
			// The proxy retries login with the same empty key, and the server's rejection text
			// becomes the COMException message.
			COMException e = Assert.Throws<COMException>(() => Registros(DBNull.Value, "select"));
			Assert.Equal("Usuario o clave vacios", e.Message);
		}

		[Fact]
		public void UnFaultDelServidorLlegaComoCOMExceptionConSuTexto() {
			Ingresar();
			// A FaultException from the server arrives as a COMException carrying the same text.
			COMException e = Assert.Throws<COMException>(() => proxy.ActualizarSalidas(""));
			Assert.Equal("Codigo de programa vacio", e.Message);
		}

		[Fact]
		public void TrasDispose_LasLlamadasFallanConCOMException() {
			Ingresar();
			proxy.Dispose();
			Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
		}
	}
}
