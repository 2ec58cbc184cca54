// Stand-in for the application server behind ServiceReference.IKGnEjplaWCF: it keeps everything
// in memory, runs no SQL and answers from what it is sent, so that KGnEjpla's code can run here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KGnEjplaBD.ServiceReference;

namespace AppServer
{
	/// <summary>
	/// In-memory application server; one instance serves every session.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
	public class AppServerStandIn : IKGnEjplaWCF
	{
		/// <summary>
		/// Rows of each provider, in the order AS_ApplyUpdates received them.
		/// </summary>
		readonly Dictionary<string, List<object>> proveedores = new Dictionary<string, List<object>>();
		/// <summary>
		/// Last CommandText and Params that AS_Execute received for each provider.
		/// </summary>
		readonly Dictionary<string, Tuple<string, object>> comandos = new Dictionary<string, Tuple<string, object>>();
		readonly List<object> sentencias = new List<object>();
		readonly List<string> salidas = new List<string>();
		readonly List<object[]> rmts = new List<object[]>();
		readonly List<object[]> logs = new List<object[]>();
		int logins;
		object empresa;

		/// <summary>
		/// Opens a host for service on net.tcp://{host}:{port}/IKGnEjplaWCF, the address that
		/// ServiceWrapper builds.
		/// </summary>
		public static ServiceHost Open(AppServerStandIn service, string host, string port)
		{
			var serviceHost = new ServiceHost(service);
			serviceHost.AddServiceEndpoint(typeof(IKGnEjplaWCF), new NetTcpBinding(SecurityMode.None), $"net.tcp://{host}:{port}/{nameof(IKGnEjplaWCF)}");
			serviceHost.Open();
			return serviceHost;
		}

		static void Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.WriteLine("usage: AppServer.exe HOST PORT");
				return;
			}
			var serviceHost = Open(new AppServerStandIn(), args[0], args[1]);
			Console.WriteLine(serviceHost.Description.Endpoints[0].Address);
			Console.ReadLine();
			serviceHost.Close();
		}

		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			if (!proveedores.ContainsKey(ProviderName))
				proveedores[ProviderName] = new List<object>();
			proveedores[ProviderName].Add(Delta);
			ErrorCount = 0;
			return null;
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
		{
			List<object> filas;
			if (!proveedores.TryGetValue(ProviderName, out filas))
				throw new FaultException("Proveedor desconocido: " + ProviderName);
			var registros = Count == -1 ? filas : filas.Take(Count).ToList();
			RecsOut = registros.Count;
			return string.Join("\n", registros);
		}

		public object AS_DataRequest(string ProviderName, object[] Data)
		{
			return string.Join(",", Data);
		}

		public object AS_GetProviderNames()
		{
			return string.Join(",", proveedores.Keys);
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			Tuple<string, object> comando;
			return comandos.TryGetValue(ProviderName, out comando) ? comando.Item2 : null;
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			List<object> filas;
			return proveedores.TryGetValue(ProviderName, out filas) && filas.Contains(Row) ? Row : null;
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			comandos[ProviderName] = Tuple.Create(CommandText, Params);
		}

		public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			var usuario = pDataIN[0] as string;
			if (string.IsNullOrEmpty(usuario))
			{
				pDataOUT = new object[0];
				pStError = "Usuario no autorizado";
				return 1;
			}
			logins++;
			pDataOUT = new object[] { usuario, logins };
			pStError = "";
			return 0;
		}

		public int Generic(object[] pDataIN, out object[] pDataOUT)
		{
			pDataOUT = pDataIN;
			return pDataIN.Length;
		}

		public DateTime BuscarFechaServidor()
		{
			return DateTime.Now;
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			salidas.Add(pStCodProg);
		}

		public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
		{
			pDataOUT = pArrPrograma.Select(programa => (object)(pStParams + "/" + programa)).ToArray();
		}

		public int GenerarRMT(object[] pDataIN)
		{
			rmts.Add(pDataIN);
			return pDataIN.Length;
		}

		public void AsignaEmpresa(object[] pDataIN)
		{
			empresa = pDataIN[0];
		}

		public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			if (string.IsNullOrEmpty(pDataIN[0] as string))
			{
				pDataOUT = new object[0];
				pStError = "Sentencia SQL vacia";
				return 1;
			}
			sentencias.Add(pDataIN[0]);
			pDataOUT = new object[] { empresa, sentencias.Count };
			pStError = "";
			return 0;
		}

		public int AddGenerationLogToDatabase(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			logs.Add(pDataIN);
			pDataOUT = new object[] { logs.Count };
			pStError = "";
			return 0;
		}

		public int PrepareDataObject(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			pDataOUT = new[] { empresa }.Concat(pDataIN).ToArray();
			pStError = "";
			return 0;
		}
	}
}
