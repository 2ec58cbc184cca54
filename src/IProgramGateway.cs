/*
 * Declares, under a fixed COM GUID, the gateway operations that COM clients call beyond the
 * app-server set. Arguments and results are plain object or out object so any variant can pass;
 * KGnEjpla casts them to object arrays before forwarding.
 */
using System.Runtime.InteropServices;
using Midas;

namespace KGnEjplaBD
{
	[ComVisible(true)]
	[Guid("1916F61F-F2D1-40D8-9495-0C2AD98D9A77")]
	public interface IProgramGateway
	{
		void Set_Appserver(string valueA, string valueB);
		int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
		int Generic(object pDataIN, out object pDataOUT);
		System.DateTime BuscarFechaServidor();
		void ActualizarSalidas(string pStCodProg);
		void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
		int GenerarRMT(object pDataIN);
		void AsignaEmpresa(object pDataIN);
		int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
		int AddGenerationLogToDatabase(object pDataIN, out object pDataOUT, out string pStError);
		int PrepareDataObject(object pDataIN, out object pDataOUT, out string pStError);
	}
}
