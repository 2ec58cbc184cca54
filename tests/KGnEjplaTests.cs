using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace KGnEjplaBD.Tests
{
	/// <summary>
	/// Calls KGnEjpla as the desktop client does, against the stand-in server hosted in this
	/// process on 127.0.0.1 and a free port.
	/// </summary>
	public class KGnEjplaTests : IDisposable
	{
		readonly AppServerStandIn server = new AppServerStandIn();
		readonly KGnEjpla kgnEjpla = new KGnEjpla();
		readonly string port;
		ServiceHost host;

		public KGnEjplaTests()
		{
			// Port 0 makes the system pick a free port. The listener is stopped before the service
			// host binds, so that port is free for the host to take.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
			listener.Stop();
			host = AppServerStandIn.Open(server, "127.0.0.1", port);
			kgnEjpla.Set_Appserver("127.0.0.1", port);
		}

		public void Dispose()
		{
			// The client is disposed before the host, so it closes its channel while the server is
			// still up.
			kgnEjpla.Dispose();
			host.Close();
		}

		/// <summary>
		/// Drops the open sessions: closes the host and opens a new one on the same port with the
		/// same server.
		/// </summary>
		void Restart()
		{
			host.Close();
			host = AppServerStandIn.Open(server, "127.0.0.1", port);
		}

		int Login(string user, out object dataOut, out string txtError)
		{
			return kgnEjpla.ProgramLogin(new object[] { user, "clave" }, out dataOut, out txtError);
		}

		/// <summary>
		/// All rows of the provider, asked for as the client does, with Params given as DBNull.
		/// </summary>
		object GetRecords(string providerName)
		{
			object parametros = DBNull.Value;
			object ownerData = null;
			int recsOut;
			return kgnEjpla.AS_GetRecords(providerName, -1, out recsOut, 0, "", ref parametros, ref ownerData);
		}

		[Fact]
		public void ProgramLogin_GivesSessionData_RefusesEmptyUser_AndReportsGoneHost()
		{
			object dataOut;
			string txtError;
			Assert.Equal(0, Login("ana", out dataOut, out txtError));
			Assert.Equal(new object[] { "ana", 1 }, dataOut);
			Assert.Equal(1, Login("", out dataOut, out txtError));
			Assert.Equal("Usuario no autorizado", txtError);

			host.Close();
			// With the host gone, the test expects a 0 return, so the failure shows only in
			// txtError.
			Assert.Equal(0, Login("ana", out dataOut, out txtError));
			Assert.NotEmpty(txtError);
		}

		[Fact]
		public void ProviderCalls_KeepAndReturnRows()
		{
			object ownerData = null;
			int errorCount;
			Assert.Equal(DBNull.Value, kgnEjpla.AS_ApplyUpdates("clientes", "fila1", 0, out errorCount, ref ownerData));
			Assert.Equal(DBNull.Value, kgnEjpla.AS_ApplyUpdates("clientes", "fila2", 0, out errorCount, ref ownerData));
			object parametros = DBNull.Value;
			int recsOut;
			Assert.Equal("fila1\nfila2", kgnEjpla.AS_GetRecords("clientes", -1, out recsOut, 0, null, ref parametros, ref ownerData));
			Assert.Equal(2, recsOut);
			Assert.Equal("clientes", kgnEjpla.AS_GetProviderNames());

			object execParams = "p1";
			kgnEjpla.AS_Execute("clientes", "UPDATE", ref execParams, ref ownerData);
			Assert.Equal("p1", kgnEjpla.AS_GetParams("clientes", ref ownerData));
			Assert.Equal("fila2", kgnEjpla.AS_RowRequest("clientes", "fila2", 0, ref ownerData));
			Assert.Equal("", kgnEjpla.AS_DataRequest("clientes", DBNull.Value));
		}

		[Fact]
		public void GatewayCalls_CarryTheCompany()
		{
			object dataOut;
			string error;
			kgnEjpla.AsignaEmpresa(new object[] { "EMP01" });
			Assert.Equal(0, kgnEjpla.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
			Assert.Equal(new object[] { "EMP01", 1 }, dataOut);
			Assert.Equal(0, kgnEjpla.PrepareDataObject(new object[] { "x" }, out dataOut, out error));
			Assert.Equal(new object[] { "EMP01", "x" }, dataOut);
			Assert.Equal(1, kgnEjpla.EjecutarSQL(new object[] { "" }, out dataOut, out error));
			Assert.Equal("Sentencia SQL vacia", error);

			Assert.Equal(1, kgnEjpla.Generic(DBNull.Value, out dataOut));
			Assert.Equal(new object[] { "" }, dataOut);
			Assert.InRange(kgnEjpla.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
			kgnEjpla.BuscarPathProgramaArreglo(new object[] { "p1", "p2" }, "/ruta", "A", "ana", out dataOut);
			Assert.Equal(new object[] { "/ruta/p1", "/ruta/p2" }, dataOut);
			Assert.Equal(2, kgnEjpla.GenerarRMT(new object[] { "a", "b" }));
			Assert.Equal(0, kgnEjpla.AddGenerationLogToDatabase(new object[] { "log" }, out dataOut, out error));
			Assert.Equal(new object[] { 1 }, dataOut);
			kgnEjpla.ActualizarSalidas("PRG01");
		}

		[Fact]
		public void ServiceFault_ReachesCallerAsComException()
		{
			var ex = Assert.Throws<COMException>(() => GetRecords("desconocido"));
			Assert.Contains("desconocido", ex.Message);
		}

		[Fact]
		public void DroppedConnection_RebuildsChannelAndLogsInAgain()
		{
			object dataOut;
			string error;
			Login("ana", out dataOut, out error);
			object ownerData = null;
			int errorCount;
			kgnEjpla.AS_ApplyUpdates("clientes", "fila1", 0, out errorCount, ref ownerData);

			// The same server object still holds fila1 after the restart. So the read can only
			// succeed if KGnEjpla opens a new channel and logs in again on its own.
			Restart();
			Assert.Equal("fila1", GetRecords("clientes"));
			Restart();
			Assert.Equal(0, kgnEjpla.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
			// One login of this test, one for each reconnect, and this one.
			Login("ana", out dataOut, out error);
			Assert.Equal(new object[] { "ana", 4 }, dataOut);

			Restart();
			// After a third drop, the test expects this inactivity message instead of another
			// silent reconnect.
			var ex = Assert.Throws<COMException>(() => kgnEjpla.Generic(new object[] { "x" }, out dataOut));
			Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
		}

		[Fact]
		public void DroppedConnection_WithRefusedSavedLogin_ThrowsRefusalText()
		{
			object dataOut;
			string error;
			Assert.Equal(1, Login("", out dataOut, out error));

			Restart();
			// The saved login was refused. So the automatic re-login after the drop is expected to
			// fail, and its refusal text to become the exception message.
			var ex = Assert.Throws<COMException>(() => GetRecords("clientes"));
			Assert.Equal("Usuario no autorizado", ex.Message);
		}

		[Fact]
		public void Dispose_ClosesChannel_ToleratesGoneHost_AndNeedsNoChannel()
		{
			kgnEjpla.Dispose();
			// After Dispose, calls are expected to fail with a COMException.
			Assert.Throws<COMException>(() => kgnEjpla.BuscarFechaServidor());
			// Dispose must work on an instance that was never given a server.
			new KGnEjpla().Dispose();

			var otro = new KGnEjpla();
			otro.Set_Appserver("127.0.0.1", port);
			otro.BuscarFechaServidor();
			// The host goes away before Dispose, which must still not throw.
			host.Close();
			otro.Dispose();
		}
	}
}
