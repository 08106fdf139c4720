// Hace la parte del cliente Kactus (Delphi) que crea KNmReemdBD.KNmReemd por COM.
// Uso: KactusBridge.Example.exe servidor puerto usuario clave proveedor "sentencia"
using System;

namespace KactusBridge.Example {
	/// <summary>
	/// The same ServerProxy object is used through both interfaces below, so the login done through
	/// kactus also covers the midas calls.
	/// </summary>
	class Program {
		static int Main(string[] args) {
			ServerProxy proxy = new ServerProxy();
			IServerProxy kactus = proxy;
			Midas.IAppServer midas = proxy;
			object datos;
			string error;

			kactus.Set_Appserver(args[0], args[1]);
			// ProgramLogin returns 1 when the server rejects the user or key, and error then holds
			// the server's text; any other value counts as success. This program needs six
			// arguments, and fewer throw before any call.
			if (kactus.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) == 1) {
				Console.WriteLine("Error de ingreso: " + error);
				proxy.Dispose();
				return 1;
			}
			// On success datos holds an object array; against the test server it holds just the
			// user name.
			Console.WriteLine("Ingreso: " + string.Join(",", (object[])datos));
			Console.WriteLine("Fecha del servidor: " + kactus.BuscarFechaServidor());
			Console.WriteLine("Proveedores: " + midas.AS_GetProviderNames());

			int registros;
			// parametros and owner are passed by ref, so AS_GetRecords may replace them;
			// DBNull.Value stands for "no parameters".
			object parametros = DBNull.Value, owner = null;
			object respuesta = midas.AS_GetRecords(args[4], -1, out registros, 0, args[5], ref parametros, ref owner);
			Console.WriteLine("Registros (" + registros + "): " + respuesta);
			proxy.Dispose();
			return 0;
		}
	}
}
