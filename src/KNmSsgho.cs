/*
 * Exposes a COM-callable object that forwards each operation to a session-based WCF service
 * channel held in one field. It converts COM-style arguments (DBNull, single values, untyped
 * objects) into the object arrays the service contract expects. Set_Appserver must run first to
 * create that channel, and ProgramLogin records its input so the session can be rebuilt later. On
 * communication failures, and in a few methods on timeouts, InicializaServer recreates the channel
 * from the stored server and port and repeats the login, and the call is then retried once. Most
 * other failures reach COM callers as COMException, and service faults pass their own message
 * through.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Microsoft.Win32;
using KactusDiscovery;

namespace KNmSsghoBD
{
    /// <summary>
    /// COM-visible contract that COM clients bind to; KNmSsgho implements it alongside
    /// Midas.IAppServer, whose AS_ methods are not declared in this interface.
    /// </summary>
    [Guid("92758E52-C7D6-4B5A-8965-618A4AD24E60")]
    [ComVisible(true)]
    public interface IKNmSsgho
    {
        void Set_Appserver(string pStServidor, string pStPuerto);
        Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        Int32 Generic(Object pDataIN, out Object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma,String pStParams,String pStTipUsua,String pStCodUsua,out Object pDataOUT);
        Int32 GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual makes the public members callable both by dispatch and through the vtable, and the
    /// ProgId is the name late-bound clients use to create the object.
    /// </summary>
    [Guid("E10E4BE7-8EF0-4972-911E-37D1AE5E0D37"),
    ClassInterface(ClassInterfaceType.AutoDual),
    ComVisible(true),
    ProgId("KNmSsghoBD.KNmSsgho")
    ]
    public class KNmSsgho : IKNmSsgho, Midas.IAppServer, IDisposable
    {      

        /// <summary>
        /// Channel that every call goes through; it stays null until Set_Appserver runs, so any
        /// earlier call fails inside its try and is reported as a COMException by the general
        /// catch.
        /// </summary>
        ServiceReference.IKNmSsghoWCF com;
        /// <summary>
        /// Appended after the exception type name when a timeout or, in some methods, a
        /// communication failure is reported as an expired session instead of being retried.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Login input from the last ProgramLogin call, kept so InicializaServer can log in again
        /// with the same data; g_data_out and g_Txterror only receive that relogin's outputs.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;

        /// <summary>
        /// Endpoint values from the last Set_Appserver call, reused by InicializaServer to rebuild
        /// the channel.
        /// </summary>
        string g_servidor;
        string g_puerto;

        #region Métodos IAppServer

        /// <summary>
        /// Sends the delta to the service and returns its result, reconnecting and retrying once on
        /// a communication failure or timeout.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is replaced by DBNull.Value, so the COM caller gets a null variant
                // rather than an empty one.
                return obj ?? DBNull.Value;

            }
            catch (FaultException fe)
            {
                // Service faults keep only their own message, with no type name in front.
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the channel and logs in again; if that login reports failure it throws,
                // and the retry below does not run.
                InicializaServer();
                // The retry runs inside the catch block, so if it fails too, its exception leaves
                // the method as it is and is not converted by the catches below.
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;

            }
            catch (TimeoutException)
            {
                InicializaServer();
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }              
            catch (Exception e)
            {
                // Type name and message are joined with no separator, e.g.
                // System.InvalidOperationException followed directly by its text.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments to the contract's object[] Params before fetching records;
        /// Params goes back to the caller as an empty string, so any values the service writes into
        /// it are dropped.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is System.DBNull)
            {
                Params = "";
            }

            object[] param;

            // A COM array arrives as object[] and is passed on as is, and any single value is
            // wrapped: Params = 7 becomes { 7 }, and DBNull becomes { "" } after the step above.
            if (Params is object[])
            {
                param = (object[])Params;
            }
            else
            {
                param = new object[1];
                param[0] = Params;
            }

            try
            {
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and retries once, as in AS_ApplyUpdates; a timeout takes the same
                // path below.
                InicializaServer();
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Unlike AS_GetRecords, any non-DBNull Data must already be an object[]; the cast runs
        /// before the try, so another type raises InvalidCastException directly to the caller.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] param;
            if ((Data is System.DBNull) == false)
            {
                param = (object[])Data;
            }
            else
            {
                // DBNull is sent as a one-element array holding an empty string rather than as
                // null.
                param = new object[1];
                param[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, param);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                // Only communication failures are retried here; a timeout is reported with the
                // inactivity message instead.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, param);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries once on a communication failure, while a timeout becomes a
        /// COMException carrying the inactivity message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same error handling as AS_GetProviderNames; OwnerData is passed by reference, so changes
        /// the service returns in it reach the caller.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is passed on untouched as an object, without the array conversion applied to Params
        /// and Data.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// The only AS_ method without a retry: a communication failure is rethrown as a
        /// COMException with just its message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion

        /// <summary>
        /// Sends the login data and returns the service's result code; InicializaServer treats 1 as
        /// a failed login and throws with the returned error text.
        /// </summary>
        public int ProgramLogin(object p_data_in,out object p_data_out,out string p_txtError)
        {
            try
            {
                // Stored before the cast so that InicializaServer can replay this exact input
                // later.
                g_data_in = p_data_in;
                object[] PData = (object[])p_data_in;
                object[] PDataOUT;
                int res = com.ProgramLogin(PData, out PDataOUT, out p_txtError);
                p_data_out = PDataOUT;
                return res;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException e)
            {
                // Communication and timeout failures do not throw: they return 0 with the
                // exception text in p_txtError and a boxed 0 in p_data_out, so the result code
                // alone does not show the failure. During InicializaServer this 0 is not 1, so no
                // exception is raised there and the caller's retry goes ahead on the new channel.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// As in AS_DataRequest, DBNull becomes { "" } and anything else must be an object[], with
        /// the cast made before the try.
        /// </summary>
        public int Generic(object pDataIN,out object pDataOUT)
        {
            object[] PData;
            if (pDataIN is System.DBNull)
            {
                PData = new object[1];
                PData[0] = "";
            }
            else
            {
                PData = (object[])pDataIN;
            }            
            try
            {
                object[] PDataOUT;
                int res = com.Generic(PData, out PDataOUT);
                pDataOUT = PDataOUT;
                return res;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException e)
            {
                // No reconnect here: communication failures and timeouts both report the
                // inactivity message.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's date and time without any retry; this method and the four after it
        /// put two spaces between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The array cast is inside the try, so a non-array pArrPrograma becomes a COMException
        /// carrying the InvalidCastException type name and text.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] PDataIN= (object[])pArrPrograma;
                object[] PDataOUT;
                com.BuscarPathProgramaArreglo(PDataIN, pStParams, pStTipUsua, pStCodUsua, out PDataOUT);
                pDataOUT = PDataOUT;
               
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Same pattern as BuscarPathProgramaArreglo, with the cast inside the try and no retry;
        /// the service's integer result is returned unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] PDataIN = (object[])pDataIN;
                return com.GenerarRMT(PDataIN);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Same pattern again, for a call that returns nothing.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] PDataIN = (object[])pDataIN;
                com.AsignaEmpresa(PDataIN);

            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's result code along with the output array and error text; on a
        /// communication failure or timeout it reconnects and repeats the whole call once.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT,out string pStError)
        {
            try
            {
                object[] PDataIN = (object[])pDataIN;
                object[] PDataOUT;

                int res = com.EjecutarSQL(PDataIN, out PDataOUT, out pStError);
                pDataOUT = PDataOUT;

                return res;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                // The cast is repeated because the variables declared in the try block are out of
                // scope in this catch.
                object[] PDataIN = (object[])pDataIN;
                object[] PDataOUT;

                int res = com.EjecutarSQL(PDataIN, out PDataOUT, out pStError);
                pDataOUT = PDataOUT;

                return res;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                object[] PDataIN = (object[])pDataIN;
                object[] PDataOUT;

                int res = com.EjecutarSQL(PDataIN, out PDataOUT, out pStError);
                pDataOUT = PDataOUT;

                return res;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Rebuilds the channel from the stored endpoint and logs in again with the stored input;
        /// it is called only from catch blocks, just before a single retry.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            // A result of 1 counts as a failed login and raises its error text, and any other
            // result lets the caller go on to retry.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        #region - Service -

        /// <summary>
        /// The values are kept so that InicializaServer can rebuild the same endpoint. Each call
        /// replaces the channel in com with a new one, and aborts the one it replaces.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            // Aborting drops the old session at once with no closing exchange, which also works
            // when the old channel is already faulted.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // The wrapper's Channel is used as the contract interface and is also cast to
            // IClientChannel here and in Dispose, so it has to implement both.
            com = new ServiceWrapper<ServiceReference.IKNmSsghoWCF>(pStServidor, pStPuerto).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Closes the channel normally unless it is faulted, in which case Close would throw, so it
        /// is aborted instead; before Set_Appserver has run this does nothing.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }
        #endregion


    }

}
