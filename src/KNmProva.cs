/*
 * Relays calls from a COM client to a session-based WCF service through the channel held in com.
 * The calls cover provider-style IAppServer requests and program-specific operations.
 * Set_Appserver must run first: it saves the two connection values and builds the channel.
 * ProgramLogin saves its input so that InicializaServer can rebuild the channel and log in again.
 * Some methods react to a CommunicationException by reconnecting and repeating the call once; the
 * others turn each failure into a COMException. Dispose closes the channel, or aborts it if it has
 * faulted.
 */
using KactusDiscovery;
using KNmProvaBD.ServiceReference;
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmProvaBD
{
    [Guid("A6975C13-8FAA-46F3-AEAB-2ECBE233D8E0")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmProvaBD.KNmProva")]
    public class KNmProva : IKNmProva, IAppServer, IDisposable
    {
        /// <summary>
        /// User-facing text added after the exception type name for communication or timeout
        /// failures. Some methods add it with no separator and others with two spaces, so a timeout
        /// produces the type name followed by either "El tiempo..." or "  El tiempo...".
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Null until Set_Appserver runs. Any forwarding call made before that hits a
        /// NullReferenceException inside its try, and the general catch rethrows it as a
        /// COMException.
        /// </summary>
        IKNmProvaWCF com;

        /// <summary>
        /// Input of the last ProgramLogin call, kept so InicializaServer can send the same login
        /// again after a reconnect.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receives the output of the repeated login in InicializaServer; nothing else reads it.
        /// </summary>
        object g_data_out;
        String g_Txterror;
        /// <summary>
        /// Both connection values are kept so InicializaServer can rebuild the same channel later.
        /// </summary>
        String g_valueA;
        String g_valueB;

        /// <summary>
        /// Creates no channel; the COM client has to call Set_Appserver before anything else.
        /// </summary>
        public KNmProva()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the saved values, then repeats the login on the new session. A
        /// result of 1 raises the server's error text as a COMException. If the login itself hits a
        /// communication or timeout error, ProgramLogin returns 0, so nothing is thrown here and
        /// the caller's retry runs on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }

        }

        #region _______________  IAppServer  _______________
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // A null result is replaced by DBNull.Value, which reaches the COM client as a
                // null variant rather than an empty reference.
                object rdr = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (rdr == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return rdr;
                }
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // above the next one. Otherwise errors reported by the service itself would
                // trigger a reconnect and a second apply.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The single retry runs inside the catch block, so if it fails, its exception
                // leaves this method unwrapped. The later catch clauses of the same try do not see
                // it.
                InicializaServer();
                object rdr = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (rdr == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return rdr;
                }
            }
            catch (TimeoutException ex)
            {
                // Not sent again: the server may already have applied the delta.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Any other error, such as a cast failure, is wrapped with its type name prefixed,
                // for example "System.InvalidCastException" directly followed by its message.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service receives an empty string instead of null for a missing command text.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull argument becomes "" and is then wrapped below as a one-element array:
            // DBNull becomes {""}, and a single value 5 becomes {5}. An existing object[] is
            // passed through unchanged.
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] tmpParams;

            if (Params is object[])
            {
                tmpParams = (object[])Params;
            }
            else
            {
                tmpParams = new object[1] { Params };
            }

            try
            {
                object rdr = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tmpParams, ref OwnerData);
                // The client's Params is always reset to an empty string. Any values the service
                // returns through tmpParams are not passed back to the client.
                Params = "";
                return rdr;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Communication failures reconnect and repeat the same request with the same
                // parameter array.
                InicializaServer();
                object rdr = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tmpParams, ref OwnerData);
                Params = "";
                return rdr;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here also reconnects and repeats the request
                // instead of failing.
                InicializaServer();
                object rdr = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tmpParams, ref OwnerData);
                Params = "";
                return rdr;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] tmpData;
            // Any non-DBNull value is cast to object[] before the try, so a value of another type
            // throws InvalidCastException without being wrapped. A null passes the check and is
            // sent as a null array.
            if (!(Data is DBNull))
            {
                tmpData = (Object[])Data;
            }
            else
            {
                // DBNull is sent as a one-element array holding an empty string.
                tmpData = new object[1] { "" };
            }
            try
            {
                return com.AS_DataRequest(ProviderName, tmpData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, tmpData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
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
                // Reconnects, logs in again and asks once more; a failure of this second call
                // propagates unwrapped.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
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
                // Same single reconnect-and-retry as the other provider calls; OwnerData is filled
                // from the retried call.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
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
                // Reconnects and repeats the row request once.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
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
                // Unlike the other provider calls, a communication failure here is not retried.
                // Only its message is passed on, without the type name.
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion _______________  IAppServer  _______________

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the call, so a later reconnect repeats this login even if this
                // attempt fails.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException inside the try and reaches the
                // client through the general catch as a COMException.
                object[] tmpIN = (object[])p_data_in;
                object[] tmpOUT;
                int res = com.ProgramLogin(tmpIN, out tmpOUT, out p_txtError);
                p_data_out = tmpOUT;
                return res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication and timeout errors are not thrown. The method returns 0, sets
                // p_data_out to the integer 0 rather than an array and puts the error text in
                // p_txtError.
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
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] tmpIN;

            // DBNull input is sent as a one-element array holding an empty string; any other value
            // must be an object[].
            if (pDataIN is DBNull)
            {
                tmpIN = new object[1] { "" };
            }
            else
            {
                tmpIN = (object[])pDataIN;
            }
            try
            {
                object[] tmpOUT;
                int res = com.Generic(tmpIN, out tmpOUT);
                pDataOUT = tmpOUT;
                return res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect is attempted; a lost connection is reported like an inactivity
                // timeout.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // The date comes from the service, not from the local clock.
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Uses two spaces between the type name and the text, for example
                // "System.ServiceModel.CommunicationException  El tiempo...".
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // One-way in effect: nothing is returned, so only exceptions report a failure.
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
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The program array must be an object[]; the service's output array is handed back
                // as an object.
                object[] tmpIN = (object[])pArrPrograma;
                object[] tmpOUT;
                com.BuscarPathProgramaArreglo(tmpIN, pStParams, pStTipUsua, pStCodUsua, out tmpOUT);
                pDataOUT = tmpOUT;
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
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] tmpIN = (object[])pDataIN;
                // The cast runs inside the try, so a wrong input type arrives as a COMException
                // with the type name prefixed.
                return com.GenerarRMT(tmpIN);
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
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] tmpIN = (object[])pDataIN;
                // Connection errors are not retried here; they surface as the inactivity message.
                com.AsignaEmpresa(tmpIN);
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
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] tmpIN = (object[])pDataIN;
                object[] tmpOUT;
                int res = com.EjecutarSQL(tmpIN, out tmpOUT, out pStError);
                pDataOUT = tmpOUT;
                return res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects, logs in again and runs the statement a second time with the same
                // input. The out values come only from this second call.
                InicializaServer();
                object[] tmpIN = (object[])pDataIN;
                object[] tmpOUT;
                int res = com.EjecutarSQL(tmpIN, out tmpOUT, out pStError);
                pDataOUT = tmpOUT;
                return res;
            }
            catch (TimeoutException ex)
            {
                // Not sent again: the server may already have run the statement.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int CalcularRango(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] tmpIN = (object[])pDataIn;
                object[] tmpOUT;
                // The service's return code, output array and error text are passed through
                // unchanged.
                int res = com.CalcularRango(tmpIN, out tmpOUT, out pStError);
                pDataOut = tmpOUT;
                return res;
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
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int CalcularDias(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] tmpIN = (object[])pDataIn;
                object[] tmpOUT;
                // Same pass-through as CalcularRango; there is no reconnect on any error.
                int res = com.CalcularDias(tmpIN, out tmpOUT, out pStError);
                pDataOut = tmpOUT;
                return res;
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
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        //SET SERVER
        public void Set_Appserver(string valueA, string valueB)
        {
            // Saved before the channel is replaced, so InicializaServer can rebuild the same
            // connection later.
            g_valueA = valueA;
            g_valueB = valueB;

            // The previous channel is aborted before it is replaced. The values are saved first
            // so InicializaServer can rebuild the same connection later.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // The contract requires sessions, so a new channel starts a new session. This is why
            // InicializaServer repeats the login right after calling this method.
            com = new ServiceWrapper<IKNmProvaWCF>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }


        #region IDisposable Members
        /// <summary>
        /// Leaves com pointing at the closed channel, so calls made after Dispose fail through
        /// their catch clauses.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Calling Close on a faulted WCF channel throws, so a faulted channel is aborted
                // instead.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

        #endregion
    }
}
