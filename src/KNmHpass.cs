/*
 * Exposes a COM object that forwards gateway calls and Midas provider calls to a session-based WCF
 * service through one client channel held in com. A caller must first call Set_Appserver, which
 * builds the channel, and then ProgramLogin; both store their inputs so that InicializaServer can
 * rebuild the channel and log in again. Every method turns WCF failures into COMException:
 * FaultException messages pass through unchanged, while communication and timeout failures carry
 * the exception type name and an inactivity notice. Some methods reconnect and retry once on a
 * communication failure, and the others report it at once.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;

namespace KNmHpassBD
{
    [ComVisibleAttribute(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("0D9F74AE-FE55-401B-9013-90BDF0BC4BEC")]
    [ProgId("KNmHpassBD.KNmHpass")]
    public class KNmHpass : IAppGateway, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Client channel for the WCF contract. It stays null until Set_Appserver runs, so a
        /// forwarding call made before then fails inside its try block and reaches the caller as a
        /// COMException from the generic handler.
        /// </summary>
        private KNmHpassBD.ServiceReference.IKNmHpassWCF com;

        #region VARIABLES QUE SE USAN PARA EL FRAMEWORK
        /// <summary>
        /// Last login input passed to ProgramLogin, which InicializaServer sends again after a
        /// reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of the replayed login and is not read anywhere else.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text from the replayed login, which becomes the COMException message when the
        /// replay returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Channel arguments from the last Set_Appserver call, reused when InicializaServer
        /// rebuilds the channel.
        /// </summary>
        private string g_valueA;
        private string g_valueB;

        #endregion VARIABLES QUE SE USAN PARA EL FRAMEWORK

        #region MetodosMidas
        /// <summary>
        /// Inactivity notice appended after the exception type name when a call fails through
        /// communication or timeout, asking the user to log in again.
        /// </summary>
        private const string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Forwards a Midas delta to the service; a communication failure rebuilds the channel and
        /// sends the delta once more.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // A null result is replaced by DBNull.Value, so the COM caller receives a null
                // variant rather than a missing object.
                object temp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return temp == null ? DBNull.Value : temp;
            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so this handler has to stay
                // ahead of the next one; otherwise a fault reported by the service would trigger a
                // reconnect and a second attempt.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException ex)
            {
                // The retry runs inside the catch block, so an exception from InicializaServer or
                // from the second call is not handled by the sibling handlers and reaches the
                // caller as thrown.
                InicializaServer();
                object temp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return temp == null ? DBNull.Value : temp;
            }
            catch (TimeoutException ex)
            {
                // Not retried: the server may already have applied the delta.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // Any other exception, such as a failed cast, is reported as its full type name
                // followed directly by its message.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Fetches records from a Midas provider. The contract takes the parameters as object[], so
        /// Params is normalised before the call.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // DBNull parameters become an empty string, which the next step wraps into a
            // one-element array: DBNull gives [""], a single value 5 gives [5], and an existing
            // object[] is sent as it is.
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] parametros;
            if (Params is object[] && !(Params is DBNull))
            {
                parametros = (object[])Params;
            }
            else
            {
                parametros = new object[1];
                parametros[0] = Params;
            }

            try
            {
                var res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                // Whatever the service returned in parametros is dropped; on each successful path
                // the caller's Params is reset to an empty string.
                Params = "";
                return res;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException ex)
            {

                InicializaServer();
                var res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return res;
            }
            catch (TimeoutException ex)
            {
                // Unlike the other Midas methods, a timeout here also reconnects and repeats the
                // read.
                InicializaServer();
                var res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return res;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Sends a provider data request. Data must be an object[] or DBNull, because the cast runs
        /// before the try block and any other value throws InvalidCastException straight to the
        /// caller.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] parametros;
            if (!(Data is DBNull))
            {
                parametros = (object[])Data;
            }
            else
            {
                // DBNull is sent as a one-element array holding an empty string.
                parametros = new object[1];
                parametros[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, parametros);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException ex)
            {
                // Reconnects with the stored settings and login, then repeats the request once.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, parametros);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Lists the provider names; a communication failure reconnects and retries once, and a
        /// timeout does not.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Gets a provider's parameters. OwnerData is passed by reference, so the service's value
        /// flows back to the caller. It follows the same retry rule as AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row request with the same reconnect-once rule. Row is passed as it is, without the array
        /// normalisation applied to Data or Params.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Executes a provider command with no retry. A communication failure is rethrown as a
        /// COMException that carries only the WCF message, without the type name or the inactivity
        /// notice.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {

            try
            {
                // Params and OwnerData are both by reference, so values set by the service replace
                // the caller's.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }


        #endregion MetodosMidas

        /// <summary>
        /// Builds no channel, so the COM caller must call Set_Appserver and then ProgramLogin
        /// before any other method.
        /// </summary>
        public KNmHpass()
        {
        }

        #region CODIGO DE INICIALIZACION DEL SERVIDOR
        /// <summary>
        /// Rebuilds the channel and logs in again with the values saved by the last Set_Appserver
        /// and ProgramLogin calls. The contract requires a session, so the new channel starts a new
        /// session, and the login is sent again on it before the retried call.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            // Only a return code of 1 aborts with the service's error text. ProgramLogin returns 0
            // on communication or timeout failures, so those do not stop the retry that follows.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Stores both values for reconnection and replaces the channel. It does not log in, so
        /// ProgramLogin must follow.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // The old channel is aborted before being replaced, so its connection is released.
            if (com != null)
            {
                ((System.ServiceModel.IClientChannel)com).Abort();
            }
            // The channel comes from ServiceWrapper built with the same two values. The rest of
            // the class casts it to IClientChannel, so it has to be a WCF client channel.
            com = new ServiceWrapper<KNmHpassBD.ServiceReference.IKNmHpassWCF>(valueA, valueB).Channel;
        }


        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #endregion CODIGO DE INICIALIZACION DEL SERVIDOR

        /// <summary>
        /// Releases the channel and does nothing if Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted WCF channel throws, so a faulted channel is aborted instead.
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
            }
        }

        /// <summary>
        /// Logs in through the service. The input is saved in g_data_in before anything else, so
        /// even a failed attempt is what InicializaServer later sends again.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                // p_data_in must be an object[]; anything else fails the cast and is reported as a
                // COMException with the bare message.
                object[] parametrosRemoto = (object[])p_data_in;
                object[] parametros;
                int ret = com.ProgramLogin(parametrosRemoto, out parametros, out p_txtError);
                p_data_out = parametros;
                return ret;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication and timeout failures do not throw. The method returns 0, boxes 0
                // into p_data_out and passes the WCF message back as the error text.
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
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }

        /// <summary>
        /// Forwards a general request. DBNull input is sent as [""], and any other value must be an
        /// object[], because that cast runs before the try block. Communication failures and
        /// timeouts are not retried.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] parametrosRemoto;
            if (pDataIN is DBNull)
            {
                parametrosRemoto = new object[1];
                parametrosRemoto[0] = "";
            }
            else
            {
                parametrosRemoto = (object[])pDataIN;
            }
            try
            {
                object[] parametros;
                int ret = com.Generic(parametrosRemoto, out parametros);
                pDataOUT = parametros;
                return ret;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException ex)
            {
                // The type name is joined to the inactivity notice with no separator, while the
                // methods below put two spaces between them.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time with no reconnect, and every failure becomes a
        /// COMException.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Passes a program code to the service; failures are wrapped in the same way as in
        /// BuscarFechaServidor, with no reconnect.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the program array with the parameter, user type and user code strings, and returns
        /// the service's array in pDataOUT. pArrPrograma must be an object[].
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] parametros = (object[])pArrPrograma;
                object[] parametrosRemoto;
                com.BuscarPathProgramaArreglo(parametros, pStParams, pStTipUsua, pStCodUsua, out parametrosRemoto);
                pDataOUT = parametrosRemoto;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #region Metodos agregados para generacion de RMT
        /// <summary>
        /// Forwards an object[] request and returns the service's integer result unchanged. A
        /// non-array input is reported as an InvalidCastException inside a COMException.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] parametros = (object[])pDataIN;
                return com.GenerarRMT(parametros);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards an object[] to the service with no result and no reconnect on failure.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] parametros = (object[])pDataIN;
                com.AsignaEmpresa(parametros);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Reconnects and retries once on a communication failure. A timeout is not retried,
        /// because the statement may already have run on the server.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] parametros = (object[])pDataIN;
                object[] parametrosRemoto;
                int ret = com.EjecutarSQL(parametros, out parametrosRemoto, out pStError);
                pDataOUT = parametrosRemoto;
                return ret;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                // The array is cast again because the first attempt's local variable is out of
                // scope here, and both out arguments must be assigned on this path too.
                object[] parametros = (object[])pDataIN;
                object[] parametrosRemoto;
                int ret = com.EjecutarSQL(parametros, out parametrosRemoto, out pStError);
                pDataOUT = parametrosRemoto;
                return ret;
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


    }
}
