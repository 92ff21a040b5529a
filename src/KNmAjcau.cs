/*
 * Exposes a COM class that forwards each call from a COM client to a session-based WCF service
 * proxy and reports most failures as COMException, so the caller sees COM errors rather than .NET
 * ones. Set_Appserver must run first: it builds the channel held in com and remembers server and
 * port. ProgramLogin then logs in and keeps its input. When some methods meet a
 * CommunicationException, InicializaServer uses both saved pieces to rebuild the channel, log in
 * again, and retry the call once. Inputs arrive as COM variants, so DBNull and single values are
 * reshaped into the object[] arrays the service contract expects, and Dispose closes or aborts the
 * channel at the end.
 */
namespace KNmAjcauBD
{
    using KactusDiscovery;
    using Midas;
    using System;
    using System.ServiceModel;
    using System.Runtime.InteropServices;

    /// <summary>
    /// AutoDual makes every public member, including those of IAppServer, callable from COM by name
    /// or through a generated dual interface; the ProgId is the name COM clients use to create the
    /// object.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true), Guid("CA532668-0BD4-4E87-9158-D06D438A55FC"), ProgId("KNmAjcauBD.KNmAjcau")]
    public class KNmAjcau : IAppServerBridge, IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs, so a call made before it fails with a
        /// NullReferenceException, which the last catch block of that method turns into a
        /// COMException.
        /// </summary>
        private ServiceReference.IKNmAjcauWCF com;
        /// <summary>
        /// Last login input, saved by ProgramLogin so that InicializaServer can replay the same
        /// login on a new channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Output of the login that InicializaServer replays; nothing else in the class reads it.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text from the replayed login, used as the COMException message when that login
        /// returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Endpoint values saved by Set_Appserver so a reconnect can rebuild the channel without
        /// the caller supplying them again.
        /// </summary>
        private string g_server;
        private string g_port;
        /// <summary>
        /// User-facing text that is appended to the exception type name on timeouts and, in several
        /// methods, on communication errors.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// The object is unusable until Set_Appserver has built the channel.
        /// </summary>
        public KNmAjcau()
        {
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;
            // FaultException is caught before CommunicationException because it derives from it; a
            // service fault is reported with its own message only, without the type-name prefix
            // that the other handlers add.
            try
            {
                result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which the COM caller receives as a Null
                // variant rather than an empty one.
                if (result == null)
                {
                    return System.DBNull.Value;
                }
                return result;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                // A dropped connection gets one reconnect and one retry. The retry sits outside
                // any handler, so its exceptions reach the COM caller unwrapped.
                InicializaServer();
                result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return System.DBNull.Value;
                }
                return result;
            }
            catch (System.TimeoutException exception)
            {
                // A timeout is not replayed: the server may already have applied the delta.
                throw new COMException(exception.GetType().FullName + Message);
            }
            catch (System.Exception exception)
            {
                // Any other failure, such as an InvalidCastException, is reported as the
                // exception's full type name followed directly by its message, with no separator
                // between them.
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] dataArray;
            // Data must be DBNull or an object[]. The cast sits before the try, so any other
            // variant type throws InvalidCastException straight to the caller without going
            // through the handlers below.
            if (!(Data is System.DBNull))
            {
                dataArray = (object[])Data;
            }
            else
            {
                // A Null variant is sent as a one-element array holding an empty string, so DBNull
                // becomes {""}, because the contract takes object[].
                dataArray = new object[] { "" };
            }
            try
            {
                return this.com.AS_DataRequest(ProviderName, dataArray);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_DataRequest(ProviderName, dataArray);
            }
            catch (System.TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + Message);
            }
            catch (System.Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                // AS_Execute does not reconnect on a CommunicationException, unlike the other AS_
                // methods that return a value; the error is passed on with its message only.
                throw new COMException(exception.Message);
            }
            catch (System.TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + Message);
            }
            catch (System.Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // A second CommunicationException from this retry is not caught here.
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + Message);
            }
            catch (System.Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Same single reconnect-and-retry as the other AS_ reads.
                return this.com.AS_GetProviderNames();
            }
            catch (System.TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + Message);
            }
            catch (System.Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A Null Params becomes "" and then, not being an array, is wrapped below, so the
            // service receives {""}.
            if (Params is System.DBNull)
            {
                Params = "";
            }
            object[] paramsArray;
            // An array is passed through as it is, and any single value is wrapped. For example,
            // Params = 5 is sent as {5}.
            if (Params is object[])
            {
                paramsArray = (object[])Params;
            }
            else
            {
                paramsArray = new object[] { Params };
            }
            try
            {
                object result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsArray, ref OwnerData);
                // Params always comes back as "", so values the server writes into paramsArray never
                // reach the COM caller.
                Params = "";
                return result;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsArray, ref OwnerData);
                Params = "";
                return result;
            }
            catch (System.TimeoutException)
            {
                // Only AS_GetRecords treats a timeout like a dropped connection: it rebuilds the
                // channel, logs in again, and repeats the read once.
                InicializaServer();
                object result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsArray, ref OwnerData);
                Params = "";
                return result;
            }
            catch (System.Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Retries once after reconnecting; a timeout is not retried here.
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + Message);
            }
            catch (System.Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                // These service calls have no retry: a communication error is reported as the type
                // name, two spaces, and the inactivity message, the same as a timeout.
                throw new COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (System.Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // pDataIN must hold an object[]. Here the cast is inside the try, so any other
                // variant fails and is reported through the last handler.
                this.com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (System.Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] dataOut;
                // The service fills a typed object[] that is then handed to the COM out parameter
                // as a plain object.
                this.com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out dataOut);
                pDataOUT = dataOut;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (System.Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                // No null check is needed on the result, because the result is a value type.
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (System.Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] dataOut;
                int result = this.com.EjecutarSQL((object[])pDataIN, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                // Unlike the other non-AS methods, EjecutarSQL reconnects and repeats once after a
                // CommunicationException, then returns the repeated call's count and outputs.
                InicializaServer();
                object[] dataOut;
                int result = this.com.EjecutarSQL((object[])pDataIN, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            }
            catch (System.TimeoutException exception)
            {
                // A timeout is not replayed: the server may already have run the statement.
                throw new COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (System.Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIn;
            // This follows the same DBNull-to-{""} rule as AS_DataRequest, and any other non-array
            // input throws InvalidCastException before the try.
            if (pDataIN is System.DBNull)
            {
                dataIn = new object[] { "" };
            }
            else
            {
                dataIn = (object[])pDataIN;
            }
            try
            {
                object[] dataOut;
                int result = this.com.Generic(dataIn, out dataOut);
                pDataOUT = dataOut;
                return result;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                // There is no reconnect here. Communication errors use the inactivity message
                // directly after the type name, without the two spaces that ActualizarSalidas and
                // similar methods insert.
                throw new COMException(exception.GetType().FullName + Message);
            }
            catch (System.TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + Message);
            }
            catch (System.Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public void Set_Appserver(string server, string port)
        {
            this.g_server = server;
            this.g_port = port;
            // The endpoint values are kept so InicializaServer can rebuild the channel later; the
            // channel they replace is aborted.
            if (this.com != null)
            {
                ((IClientChannel)this.com).Abort();
            }
            // The cast to IClientChannel in this method and in Dispose requires the object
            // returned by Channel to implement that interface as well as the contract.
            this.com = new ServiceWrapper<ServiceReference.IKNmAjcauWCF>(server, port).Channel;
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return this.com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (System.Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        /// <summary>
        /// Rebuilds the channel from the saved endpoint, then replays the last ProgramLogin input.
        /// Only a return of 1 counts as failure. A replayed login that itself hits a communication
        /// or timeout error returns 0, so it does not stop the caller's retry, which then runs on
        /// the new channel.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(this.g_server, this.g_port);
            if (this.ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror) == 1)
            {
                throw new COMException(this.g_Txterror);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is saved before the call, so even a login that fails becomes the input
                // that a later reconnect replays.
                this.g_data_in = p_data_in;
                object[] dataOut;
                int result = this.com.ProgramLogin((object[])p_data_in, out dataOut, out p_txtError);
                p_data_out = dataOut;
                return result;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                // A connection failure is not thrown: the caller gets 0, a boxed 0 as data, and
                // the exception message as the error text.
                p_data_out = 0;
                p_txtError = exception.Message;
                return 0;
            }
            catch (System.TimeoutException exception)
            {
                // A timeout is handled the same way as a connection failure.
                p_data_out = 0;
                p_txtError = exception.Message;
                return 0;
            }
            catch (System.Exception exception)
            {
                // Unlike the other methods, this handler drops the type-name prefix and keeps only
                // the message.
                throw new COMException(exception.Message);
            }
        }

        public void Dispose()
        {
            if (this.com != null)
            {
                // A faulted channel can only be aborted, because Close on it throws; a channel in
                // any other state is closed.
                if (((IClientChannel)this.com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)this.com).Abort();
                }
                else
                {
                    ((IClientChannel)this.com).Close();
                }
            }
        }
    }
}
