/*
 * Exposes a remote WCF service to COM clients through one object that holds a single channel. A
 * caller first runs Set_Appserver to build the channel and then ProgramLogin. The login input and
 * the endpoint values are kept in fields. Every other public method forwards its arguments to the
 * operation of the same name on the channel, turning COM values such as DBNull or single values
 * into the object arrays the contract expects. Faults and other errors come back as COMException,
 * and several methods recover from a lost connection or a timeout by calling InicializaServer,
 * which rebuilds the channel and replays the saved login, and then repeating the call once.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using KCoConenBD.ServiceReference;
using KactusDiscovery;

namespace KCoConenBD
{
    [Guid("08CCD665-4CD7-4E81-8C86-D1439BBADE68")]
    [ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true), ProgId("KCoConenBD.KCoConen")]
    public partial class KCoConen : IKCoConen, IAppServer, IDisposable
    {
        /// <summary>
        /// This text follows the exception's type name in the COMException raised for timeouts. In
        /// Generic and the five methods after it, it is also used for lost connections.
        /// </summary>
        string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// It stays null until Set_Appserver runs, since the constructor does nothing. A forwarding
        /// call made before that gets a NullReferenceException inside its try, and the final catch
        /// turns it into a COMException.
        /// </summary>
        private IKCoConenWCF com;//esta variable sirve para crear la instancia del servicio.
        /// <summary>
        /// g_data_in holds the login input saved by ProgramLogin, so InicializaServer can send it
        /// again. g_data_out and g_Txterror only receive the results of that replayed login.
        /// </summary>
        object g_data_in, g_data_out;
        string g_Txterror;
        /// <summary>
        /// These hold the endpoint values from the last Set_Appserver call and are reused unchanged
        /// when the channel is rebuilt.
        /// </summary>
        string g_valueA, g_valueB;

        public KCoConen()
        {
            
        }

        /// <summary>
        /// Re-creates the channel and logs in again using the endpoint values and login data saved
        /// by the last Set_Appserver and ProgramLogin calls. It needs both to have run first. A
        /// login result of 1 is raised as a COMException, using the error text the login returned.
        /// </summary>
        private void InicializaServer()
        {
            // The channel is replaced first, so the replayed login below runs on the new channel
            // and not on the broken one.
            Set_Appserver(g_valueA, g_valueB);
            // ProgramLogin stores g_data_in back into g_data_in, so the saved input stays the
            // same. A lost connection or timeout during this login makes ProgramLogin return 1, so
            // it surfaces here as a COMException carrying that exception's message.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }
        #region Relacionadas con el COM

        /// <summary>
        /// Both values are stored so InicializaServer can rebuild the same endpoint after a lost
        /// connection. Every call to this method aborts and replaces the channel, which means any
        /// session on the old one is gone.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // The cast assumes the channel object also implements IClientChannel, as WCF channel
            // proxies do. Abort does not need a working connection, so it also releases a channel
            // that has already failed.
            if (com != null) ((IClientChannel)com).Abort();

            ServiceWrapper<IKCoConenWCF> wrapper = new ServiceWrapper<IKCoConenWCF>(
                valueA, valueB);

            com = wrapper.Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted WCF channel throws on Close, so it must be aborted instead. Only the current
        /// channel is released here. Channels replaced by earlier Set_Appserver calls were already
        /// aborted there.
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
        /// <summary>
        /// Catch order matters here and in the methods below. FaultException derives from
        /// CommunicationException, so it is caught first and reported without reconnecting. Only
        /// other communication errors, and timeouts (which are not CommunicationExceptions), reach
        /// the reconnect branches.
        /// </summary>
        public object AS_ApplyUpdates(System.String ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref System.Object OwnerData)
        {
            object return_value;
            try
            {
                return_value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, so the COM caller receives a null
                // variant instead of an empty one.
                return return_value == null ? System.DBNull.Value : return_value;
            }
            catch (FaultException e) {
                throw new COMException(e.Message); }
            catch (CommunicationException)
            {
                InicializaServer();
                // The retry sits in the catch block, outside the try. If it fails too, the WCF
                // exception reaches the caller as it is, without being turned into a COMException.
                // The same holds for every retry below.
                return_value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return return_value == null ? System.DBNull.Value : return_value;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                return_value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return return_value == null ? System.DBNull.Value : return_value;
            }
            catch (Exception ex)
            { 
                throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        public object AS_GetRecords(System.String ProviderName, int Count, out int RecsOut, int Options, System.String CommandText, ref System.Object Params, ref System.Object OwnerData)
        {

            if (CommandText == null) CommandText = "";

            // DBNull becomes an empty string, and because that is not an array it is wrapped
            // below. So DBNull is sent as a one-element array holding "".
            if (Params is System.DBNull) Params = "";

            object[] parametros;

            // An object[] is passed as it is. Any other value, such as 5, is wrapped as { 5 },
            // because the contract types Params as object[].
            if (Params is object[] && !(Params is System.DBNull))
                parametros = (object[])Params;
            else
            {
                parametros = new object[] { Params };
            }

            object return_value;

            try
            {
                return_value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                // The caller's Params is always set to an empty string after a successful call.
                // The array the service hands back through parametros is not returned.
                Params = "";
                return return_value;
            }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException)
            {
                InicializaServer();
                return_value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return return_value;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                return_value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return return_value;
            }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        public object AS_DataRequest(System.String ProviderName, object Data)
        {
            object[] parametros;
            // Data must be DBNull or an object[]. The cast runs before the try, so any other value
            // raises InvalidCastException directly and not a COMException. DBNull is sent as { ""
            // }.
            if (!(Data is System.DBNull))
                parametros = (object[])Data;
            else
            {
                parametros = new object[] { "" };
            }
            try
            {
                return com.AS_DataRequest(ProviderName, parametros);
            }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException)
            {
                // Only a lost connection is retried here. A timeout is reported with the
                // inactivity text in InactivityMessage.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, parametros);
            }
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + InactivityMessage); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + InactivityMessage); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        public object AS_GetParams(System.String ProviderName, ref System.Object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + InactivityMessage); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        public object AS_RowRequest(System.String ProviderName, object Row, int RequestType, ref System.Object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + InactivityMessage); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        public void AS_Execute(System.String ProviderName, System.String CommandText, ref System.Object Params, ref System.Object OwnerData)
        {
            try
            {
                // Unlike the AS_ methods above, no reconnect is tried here, and a lost connection
                // is reported with its own message.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException e) { throw new COMException(e.Message); }
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + InactivityMessage); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }
    }

    public partial class KCoConen
    {
        /// <summary>
        /// Login de contensor
        /// </summary>
        public int ProgramLogin(System.Object p_data_in, out object p_data_out, out string p_txtError)
        {
            // Unlike the other methods, this one does not throw on lost connections or timeouts.
            // It returns 1 with p_data_out set to 0 and the exception message in p_txtError, which
            // InicializaServer treats as a failed login.
            try
            {
                // The input is saved before the cast, so InicializaServer reuses it even when this
                // call fails. The input must be an object[]; any other value ends in the general
                // catch as a COMException.
                g_data_in = p_data_in;
                object[] parametros = (object[])p_data_in;
                object[] p_dataout;
                int r = com.ProgramLogin(parametros, out p_dataout,out p_txtError);
                p_data_out = p_dataout;
                return r;
            }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException e) { p_data_out = 0;p_txtError = e.Message; return 1; }
            catch (TimeoutException e) { p_data_out = 0; p_txtError = e.Message; return 1; }
            catch (Exception ex) { throw new COMException(ex.Message); }
        }

        /// <summary>
        /// DBNull is sent as { "" }. Any other value that is not an array fails the cast outside
        /// the try and reaches the caller as an InvalidCastException. Generic never reconnects:
        /// lost connections and timeouts are both reported with InactivityMessage.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pObjIN;
            if (pDataIN is System.DBNull)//Validar que se le pase datain
                pObjIN = new object[1] { "" };
            else
                pObjIN = (object[])pDataIN;
            try
            {
                object[] pObjOut;
                int r = com.Generic(pObjIN, out pObjOut);
                pDataOUT = pObjOut;
                return r;
            }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException e) { throw new COMException(e.GetType().FullName + InactivityMessage); }
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + InactivityMessage); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        /// <summary>
        /// This method and the four after it share one error scheme. None of them reconnects, and
        /// faults keep their message. Lost connections and timeouts become the type name, two
        /// spaces and InactivityMessage.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException e) { throw new COMException(e.GetType().FullName + "  " + InactivityMessage); }
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + "  " + InactivityMessage); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException e) { throw new COMException(e.GetType().FullName + "  " + InactivityMessage); }
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + "  " + InactivityMessage); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so an input that is not an array becomes a
                // COMException through the general catch. The same holds for GenerarRMT and
                // AsignaEmpresa.
                object[] pObj = (object[])pArrPrograma;
                object[] pDatOut;
                com.BuscarPathProgramaArreglo(pObj, pStParams, pStTipUsua, pStCodUsua, out pDatOut);
                pDataOUT = pDatOut;
            }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException e) { throw new COMException(e.GetType().FullName + "  " + InactivityMessage); }
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + "  " + InactivityMessage); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pObj = (object[])pDataIN;
                int r = com.GenerarRMT(pObj);
                return r;
            }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException e) { throw new COMException(e.GetType().FullName + "  " + InactivityMessage); }
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + "  " + InactivityMessage); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pObj = (object[])pDataIN;
                com.AsignaEmpresa(pObj);
            }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException e) { throw new COMException(e.GetType().FullName + "  " + InactivityMessage); }
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + "  " + InactivityMessage); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] pObjIN, pObjOut;
            int pIntRetu;
            try
            {
                pObjIN = (object[])pDataIN;
                pIntRetu = com.EjecutarSQL(pObjIN, out pObjOut, out pStError);
                pDataOUT = pObjOut;
                return pIntRetu;
            }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException) {
                // After reconnecting, the input is cast again and the call is repeated once.
                // pStError and pDataOUT then come from this second call.
                InicializaServer();
                pObjIN = (object[])pDataIN;
                pIntRetu = com.EjecutarSQL(pObjIN, out pObjOut, out pStError);
                pDataOUT = pObjOut;
                return pIntRetu;
            }
            catch (TimeoutException) {
                InicializaServer();
                pObjIN = (object[])pDataIN;
                pIntRetu = com.EjecutarSQL(pObjIN, out pObjOut, out pStError);
                pDataOUT = pObjOut;
                return pIntRetu;
            }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + "  " + ex.Message); }
        }
    }

    /// <summary>
    /// This COM-visible interface has no InterfaceType attribute, so it is exposed as dual by
    /// default. The AS_ methods and Dispose are not in it; COM clients reach them through the class
    /// interface that AutoDual builds from all public members.
    /// </summary>
    [ComVisible(true), Guid("E9FFF670-EC51-4000-882C-E49AAED52F58")]
    public interface IKCoConen
    {
        /// <summary>
        /// This must run before ProgramLogin, because ProgramLogin uses the channel created here.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
