using System.CodeDom.Compiler;
using System.ServiceModel;

namespace KGnEjplaBD.ServiceReference
{
	[GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[ServiceContractAttribute(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKGnEjplaWCF", SessionMode = SessionMode.Required)]
	public interface IKGnEjplaWCF
	{
		[OperationContractAttribute(Action = "http://kactus/IKGnEjplaWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKGnEjplaWCF/AS_ApplyUpdatesResponse")]
		[ServiceKnownType(typeof(object[]))]
		object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

		[OperationContractAttribute(Action = "http://kactus/IKGnEjplaWCF/AS_GetRecords", ReplyAction = "http://kactus/IKGnEjplaWCF/AS_GetRecordsResponse")]
		[ServiceKnownType(typeof(object[]))]
		object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

		[OperationContractAttribute(Action = "http://kactus/IKGnEjplaWCF/AS_DataRequest", ReplyAction = "http://kactus/IKGnEjplaWCF/AS_DataRequestResponse")]
		[ServiceKnownType(typeof(object[]))]
		object AS_DataRequest(string ProviderName, object[] Data);

		[OperationContractAttribute(Action = "http://kactus/IKGnEjplaWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKGnEjplaWCF/AS_GetProviderNamesResponse")]
		object AS_GetProviderNames();

		[OperationContractAttribute(Action = "http://kactus/IKGnEjplaWCF/AS_GetParams", ReplyAction = "http://kactus/IKGnEjplaWCF/AS_GetParamsResponse")]
		[ServiceKnownType(typeof(object[]))]
		object AS_GetParams(string ProviderName, ref object OwnerData);

		[OperationContractAttribute(Action = "http://kactus/IKGnEjplaWCF/AS_RowRequest", ReplyAction = "http://kactus/IKGnEjplaWCF/AS_RowRequestResponse")]
		[ServiceKnownType(typeof(object[]))]
		object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

		[OperationContractAttribute(Action = "http://kactus/IKGnEjplaWCF/AS_Execute", ReplyAction = "http://kactus/IKGnEjplaWCF/AS_ExecuteResponse")]
		[ServiceKnownType(typeof(object[]))]
		void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

		[OperationContractAttribute(Action = "http://kactus/IKGnEjplaWCF/ProgramLogin", ReplyAction = "http://kactus/IKGnEjplaWCF/ProgramLoginResponse")]
		[ServiceKnownType(typeof(object[]))]
		int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

		[OperationContractAttribute(Action = "http://kactus/IKGnEjplaWCF/Generic", ReplyAction = "http://kactus/IKGnEjplaWCF/GenericResponse")]
		[ServiceKnownType(typeof(object[]))]
		int Generic(object[] pDataIN, out object[] pDataOUT);

		[OperationContractAttribute(Action = "http://kactus/IKGnEjplaWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKGnEjplaWCF/BuscarFechaServidorResponse")]
		System.DateTime BuscarFechaServidor();

		[OperationContractAttribute(Action = "http://kactus/IKGnEjplaWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKGnEjplaWCF/ActualizarSalidasResponse")]
		void ActualizarSalidas(string pStCodProg);

		[OperationContractAttribute(Action = "http://kactus/IKGnEjplaWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKGnEjplaWCF/BuscarPathProgramaArregloResponse")]
		[ServiceKnownType(typeof(object[]))]
		void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

		[OperationContractAttribute(Action = "http://kactus/IKGnEjplaWCF/GenerarRMT", ReplyAction = "http://kactus/IKGnEjplaWCF/GenerarRMTResponse")]
		[ServiceKnownType(typeof(object[]))]
		int GenerarRMT(object[] pDataIN);

		[OperationContractAttribute(Action = "http://kactus/IKGnEjplaWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKGnEjplaWCF/AsignaEmpresaResponse")]
		[ServiceKnownType(typeof(object[]))]
		void AsignaEmpresa(object[] pDataIN);

		[OperationContractAttribute(Action = "http://kactus/IKGnEjplaWCF/EjecutarSQL", ReplyAction = "http://kactus/IKGnEjplaWCF/EjecutarSQLResponse")]
		[ServiceKnownType(typeof(object[]))]
		int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);

		[OperationContractAttribute(Action = "http://kactus/IKGnEjplaWCF/AddGenerationLogToDatabase", ReplyAction = "http://kactus/IKGnEjplaWCF/AddGenerationLogToDatabaseResponse")]
		[ServiceKnownType(typeof(object[]))]
		int AddGenerationLogToDatabase(object[] pDataIN, out object[] pDataOUT, out string pStError);

		[OperationContractAttribute(Action = "http://kactus/IKGnEjplaWCF/PrepareDataObject", ReplyAction = "http://kactus/IKGnEjplaWCF/PrepareDataObjectResponse")]
		[ServiceKnownType(typeof(object[]))]
		int PrepareDataObject(object[] pDataIN, out object[] pDataOUT, out string pStError);
	}
}
