/*
 * COM-registered adapter that takes the IAppServer calls and the IProgramGateway calls and passes
 * each one to a WCF channel held in com. Set_Appserver must run first to build that channel, and
 * ProgramLogin next; both keep their arguments in fields so InicializaServer can rebuild the
 * channel and log in again. Failures reach COM callers as COMException. Several methods instead
 * reconnect through InicializaServer on a communication error or timeout and repeat the call once.
 * Dispose releases the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using Midas;

namespace KGnEjplaBD
{
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("9046785A-9ABF-4E33-AE4A-8C94BBF6D220")]
	[ProgId("KGnEjplaBD.KGnEjpla")]
	public class KGnEjpla : IAppServer, IProgramGateway, System.IDisposable
	{
		/// <summary>
		/// Null until Set_Appserver runs; a forwarding call made before then fails on the null
		/// reference inside its try and is rethrown as a COMException by the general catch.
		/// </summary>
		private ServiceReference.IKGnEjplaWCF com = null;

		/// <summary>
		/// Login data as last passed to ProgramLogin, replayed by InicializaServer when it logs in
		/// again.
		/// </summary>
		object g_data_in;
		/// <summary>
		/// Receive the outputs of that replayed login; g_Txterror becomes the COMException text
		/// when the login returns 1.
		/// </summary>
		object g_data_out;
		string g_Txterror;
		/// <summary>
		/// Endpoint arguments kept by Set_Appserver so InicializaServer can build the same channel
		/// again.
		/// </summary>
		string g_valueA;
		string g_valueB;

		/// <summary>
		/// Inactivity timeout notice, appended to the exception type name when a dropped connection
		/// or timeout is reported without a retry.
		/// </summary>
		string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

		#region Appserver

		/// <summary>
		/// Returns DBNull.Value instead of null so the COM caller receives a Null variant. On a
		/// communication error or timeout it reconnects and repeats the call once; that repeat runs
		/// inside the catch block, so a second failure leaves without being turned into a
		/// COMException.
		/// </summary>
		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			try
			{
				var value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				return value ?? System.DBNull.Value;

			}
			catch (FaultException ex)
			{
				// A service-side fault already carries a readable message, so it is passed on
				// without the type name.
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				InicializaServer();
				var value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				return value ?? System.DBNull.Value;
			}
			catch (TimeoutException)
			{
				InicializaServer();
				var value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				return value ?? System.DBNull.Value;
			}
			catch (System.Exception exc)
			{
				throw new COMException(exc.GetType().FullName + exc.Message);
			}
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
		{
			// A null command text and a DBNull Params are turned into empty strings before the
			// call.
			if (CommandText == null)
				CommandText = "";
			if (Params is System.DBNull)
				Params = "";

			// The contract takes object[], so a single value is wrapped: Params = 7 gives {7}, and
			// a DBNull, already turned into "", gives {""}.
			object[] MyParams;
			if (Params is object[])
				MyParams = (object[])Params;
			else
			{
				MyParams = new object[1];
				MyParams[0] = Params;
			}
			try
			{
				var value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref MyParams, ref OwnerData);
				// The caller always gets Params back as an empty string; whatever the service
				// wrote into MyParams is not copied back.
				Params = "";
				return value;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				InicializaServer();
				var value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref MyParams, ref OwnerData);
				Params = "";
				return value;
			}
			catch (TimeoutException)
			{
				InicializaServer();
				var value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref MyParams, ref OwnerData);
				Params = "";
				return value;
			}
			catch (System.Exception exc)
			{
				throw new COMException(exc.GetType().FullName + exc.Message);
			}
		}

		public object AS_DataRequest(string ProviderName, object Data)
		{
			object[] MyParams;
			// This cast runs before the try, so Data that is neither DBNull nor an array reaches
			// the caller as InvalidCastException rather than COMException.
			if (!(Data is System.DBNull))
				MyParams = (object[])Data;
			else
			{
				MyParams = new object[1];
				MyParams[0] = "";
			}
			try
			{
				return com.AS_DataRequest(ProviderName, MyParams);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				// Only a dropped connection is retried here and in the next three calls; a timeout
				// is reported with the inactivity notice instead.
				InicializaServer();
				return com.AS_DataRequest(ProviderName, MyParams);
			}
			catch (TimeoutException ex)
			{
				// The type name runs straight into the notice with no separator, e.g.
				// "System.TimeoutException" immediately followed by the message text.
				throw new COMException(ex.GetType().FullName + Message);
			}
			catch (System.Exception exc)
			{
				throw new COMException(exc.GetType().FullName + exc.Message);
			}
		}

		public object AS_GetProviderNames()
		{
			try
			{
				return com.AS_GetProviderNames();
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				InicializaServer();
				return com.AS_GetProviderNames();
			}
			catch (TimeoutException ex)
			{
				throw new COMException(ex.GetType().FullName + Message);
			}
			catch (System.Exception exc)
			{
				throw new COMException(exc.GetType().FullName + exc.Message);
			}
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			try
			{
				return com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				InicializaServer();
				return com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (TimeoutException ex)
			{
				throw new COMException(ex.GetType().FullName + Message);
			}
			catch (System.Exception exc)
			{
				throw new COMException(exc.GetType().FullName + exc.Message);
			}
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			try
			{
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				InicializaServer();
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (TimeoutException ex)
			{
				throw new COMException(ex.GetType().FullName + Message);
			}
			catch (System.Exception exc)
			{
				throw new COMException(exc.GetType().FullName + exc.Message);
			}
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			try
			{
				com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				// No retry here: a dropped connection is rethrown with its own message rather than
				// the inactivity notice.
				throw new COMException(ex.Message);
			}
			catch (TimeoutException ex)
			{
				throw new COMException(ex.GetType().FullName + Message);
			}
			catch (System.Exception exc)
			{
				throw new COMException(exc.GetType().FullName + exc.Message);
			}
		}
		#endregion

		#region Metodos de la libreria


		/// <summary>
		/// Stores the login data before the call so InicializaServer can replay it; p_data_in must
		/// be an object array. On a communication error or timeout it does not throw but returns 0,
		/// with p_data_out set to 0 and the exception text in p_txtError.
		/// </summary>
		public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
		{
			try
			{
				g_data_in = p_data_in;
				var dataIn = (object[])p_data_in;

				object[] pDataOUT;
				int retorno = com.ProgramLogin(dataIn, out pDataOUT, out p_txtError);
				p_data_out = pDataOUT;
				return retorno;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				p_data_out = 0;
				p_txtError = ex.Message;
				return 0;
			}
			catch (TimeoutException ex)
			{
				p_data_out = 0;
				p_txtError = ex.Message;
				return 0;
			}
			catch (System.Exception exp)
			{
				throw new COMException(exp.Message);
			}
		}

		public int Generic(object pDataIN, out object pDataOUT)
		{
			object[] dataIn;
			// A DBNull input is sent as a one-element array holding an empty string; anything else
			// must already be an object array, and this cast sits outside the try.
			if (pDataIN is System.DBNull)
			{
				dataIn = new object[1];
				dataIn[0] = "";
			}
			else
				dataIn = (object[])pDataIN;

			try
			{
				object[] dataOut;
				int retorno = com.Generic(dataIn, out dataOut);
				pDataOUT = dataOut;
				return retorno;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				// Generic never reconnects; both a dropped connection and a timeout are reported
				// with the inactivity notice.
				throw new COMException(ex.GetType().FullName + Message);
			}
			catch (TimeoutException ex)
			{
				throw new COMException(ex.GetType().FullName + Message);
			}
			catch (System.Exception exp)
			{
				throw new COMException(exp.GetType().FullName + exp.Message);
			}
		}

		public System.DateTime BuscarFechaServidor()
		{
			try
			{
				return com.BuscarFechaServidor();
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				// From here on the messages put two spaces between the type name and the text.
				throw new COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException ex)
			{
				throw new COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (System.Exception exp)
			{
				throw new COMException(exp.GetType().FullName + "  " + exp.Message);
			}
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			try
			{
				com.ActualizarSalidas(pStCodProg);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				throw new COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException ex)
			{
				throw new COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (System.Exception exp)
			{
				throw new COMException(exp.GetType().FullName + "  " + exp.Message);
			}
		}

		public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
		{
			try
			{
				// A non-array argument fails here inside the try and comes back as a COMException
				// naming InvalidCastException.
				var arrPrograma = (object[])pArrPrograma;

				object[] dataOut;
				com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out dataOut);
				pDataOUT = dataOut;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				throw new COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException ex)
			{
				throw new COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (System.Exception exp)
			{
				throw new COMException(exp.GetType().FullName + "  " + exp.Message);
			}
		}

		public int GenerarRMT(object pDataIN)
		{
			try
			{
				var dataIn = (object[])pDataIN;

				return com.GenerarRMT(dataIn);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				throw new COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException ex)
			{
				throw new COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (System.Exception exp)
			{
				throw new COMException(exp.GetType().FullName + "  " + exp.Message);
			}
		}

		public void AsignaEmpresa(object pDataIN)
		{
			try
			{
				var dataIn = (object[])pDataIN;

				com.AsignaEmpresa(dataIn);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				throw new COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException ex)
			{
				throw new COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (System.Exception exp)
			{
				throw new COMException(exp.GetType().FullName + "  " + exp.Message);
			}
		}

		public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
		{
			try
			{
				var dataIn = (object[])pDataIN;

				object[] dataOut;
				int retorno = com.EjecutarSQL(dataIn, out dataOut, out pStError);
				pDataOUT = dataOut;
				return retorno;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				// Unlike the other gateway calls, EjecutarSQL reconnects and runs the request
				// again once; the cast is repeated because dataIn from the try block is out of
				// scope in the catch.
				InicializaServer();
				var dataIn = (object[])pDataIN;

				object[] dataOut;
				int retorno = com.EjecutarSQL(dataIn, out dataOut, out pStError);
				pDataOUT = dataOut;
				return retorno;
			}
			catch (TimeoutException)
			{
				InicializaServer();
				var dataIn = (object[])pDataIN;

				object[] dataOut;
				int retorno = com.EjecutarSQL(dataIn, out dataOut, out pStError);
				pDataOUT = dataOut;
				return retorno;
			}
			catch (System.Exception exp)
			{
				throw new COMException(exp.GetType().FullName + "  " + exp.Message);
			}
		}

		public int AddGenerationLogToDatabase(object pDataIN, out object pDataOUT, out string pStError)
		{
			try
			{
				var dataIn = (object[])pDataIN;

				object[] dataOut;
				int retorno = com.AddGenerationLogToDatabase(dataIn, out dataOut, out pStError);
				pDataOUT = dataOut;
				return retorno;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				// Connection loss is not retried here or in PrepareDataObject; it is reported with
				// the inactivity notice.
				throw new COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException ex)
			{
				throw new COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (System.Exception exp)
			{
				throw new COMException(exp.GetType().FullName + "  " + exp.Message);
			}
		}

		public int PrepareDataObject(object pDataIN, out object pDataOUT, out string pStError)
		{
			try
			{
				var dataIn = (object[])pDataIN;

				object[] dataOut;
				int retorno = com.PrepareDataObject(dataIn, out dataOut, out pStError);
				pDataOUT = dataOut;
				return retorno;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				throw new COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException ex)
			{
				throw new COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (System.Exception exp)
			{
				throw new COMException(exp.GetType().FullName + "  " + exp.Message);
			}
		}

		#endregion

		/// <summary>
		/// Rebuilds the channel from the stored endpoint values and logs in again with the stored
		/// login data. It needs an earlier Set_Appserver and ProgramLogin, otherwise those fields
		/// are still null.
		/// </summary>
		private void InicializaServer()
		{
			Set_Appserver(g_valueA, g_valueB);

			// Only a result of 1 stops the reconnect; the 0 that ProgramLogin returns after its
			// own connection failure lets the caller's retry go ahead.
			if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
				throw new COMException(g_Txterror);
		}

		#region IProgramGateway Members
		/// <summary>
		/// Called by the client to choose a server and again by InicializaServer on each reconnect;
		/// the values are stored first so a later reconnect reuses them.
		/// </summary>
		public void Set_Appserver(string valueA, string valueB)
		{
			g_valueA = valueA;
			g_valueB = valueB;

			// The previous channel, often faulted after a dropped connection, is aborted once the
			// new one stands, so its connection is released.
			var anterior = (IClientChannel)com;
			com = new ServiceWrapper<ServiceReference.IKGnEjplaWCF>(valueA, valueB).Channel;
			if (anterior != null)
				anterior.Abort();
		}
		#endregion

		private void OnChannelFaulted(object sender, System.EventArgs e)
		{
		}

		public void Dispose()
		{
			// A faulted channel is aborted because Close on a faulted WCF channel throws; a
			// channel in any other state is closed gracefully.
			if (com != null)
			{
				if (((IClientChannel)com).State == CommunicationState.Faulted)
					((IClientChannel)com).Abort();
				else
					((IClientChannel)com).Close();
			}
		}
	}
}
