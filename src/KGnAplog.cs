/*
 * Bridges COM clients to a session-based WCF service. Each method converts its variant arguments
 * into the object[] the service contract expects, forwards the call over one shared channel, and
 * turns service errors into COMException. The channel, the server and port, and the last login
 * data are kept in fields, so Set_Appserver must run before any call. On a CommunicationException
 * several methods rebuild the channel through InicializaServer, which logs in again with the saved
 * data, and then retry the call once; the other methods only report the failure.
 */
using System;
using System.Runtime.InteropServices;
using System.Data.Common;
using System.ServiceModel;
using System.Resources;
using System.Runtime.CompilerServices;
using KGnAplogBD.ServiceReference;

using System.Timers;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using KactusDiscovery;

using System.Windows.Forms;

namespace KGnAplogBD
{
    /// <summary>
    /// AutoDual exposes the class members to COM for both early and late binding, and the ProgId
    /// lets COM clients create the object by name.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual), Guid("89BB92C3-EBEC-4EFA-BEA4-E38648034A6D"), ComVisible(true), ProgId("KGnAplogBD.KGnAplog")]
    public class KGnAplog : IKGnAplog,Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy to the service, also cast to IClientChannel for Abort, Close and State. It
        /// stays null until Set_Appserver runs, and every forwarding method dereferences it without
        /// a check.
        /// </summary>
        IKGnAplogWCF com = null;
        /// <summary>
        /// g_data_in holds the last login input so InicializaServer can log in again on a new
        /// channel; g_data_out and g_Txterror only receive the outputs of that relogin.
        /// </summary>
        private object g_data_in, g_data_out; private string g_Txterror;
        /// <summary>
        /// Last server and port given to Set_Appserver, reused by InicializaServer to open the
        /// replacement channel.
        /// </summary>
        private string g_servidor, g_puerto;
        /// <summary>
        /// Spanish notice that the inactivity time was exceeded and the user must log in again. It
        /// is appended to the exception type name when a timeout, or in some methods a
        /// communication failure, is reported.
        /// </summary>
        string  Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

             #region // Interfaz Midas.IAppServer


        /// <summary>
        /// Forwards a delta to the service. A CommunicationException rebuilds the session and sends
        /// the delta once more; exceptions from that second call are not caught by the later
        /// branches and reach the caller unconverted.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref  object OwnerData)
        {
            try
            {

                object value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result goes back to COM as DBNull.Value, which marshals as a Null variant
                // instead of an Empty one.
                return value == null ? DBNull.Value : value;
            }

            catch (FaultException faultEx)
            {
                // Service faults pass through with the server's message only, without the
                // exception type name that the other branches add.
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return value == null ? DBNull.Value : value;
            }
            catch (TimeoutException t)
            {
                // TimeoutException is not a CommunicationException, so it needs its own reconnect
                // branch. The server may already have applied the delta, so it is not sent again.
                InicializaServer();
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalizes Params into the object[] the contract requires, then fetches records. Both
        /// communication failures and timeouts rebuild the session and repeat the request once.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out  int RecsOut, int Options, string CommandText, ref  object Params, ref  object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";
            // A DBNull Params becomes an empty string first, so it is later wrapped as the
            // one-element array [""].
            if (Params is DBNull)
                Params = "";

            object[] objArray;
            // Any value that is not already an array is wrapped: 5 becomes [5] and null becomes
            // [null]. An object[] is passed as it is.
            if ((Params is object[]) == false || Params is DBNull)
            {
                objArray = new object[1];
                objArray[0] = Params;
            }
            else
                objArray = (object[]) Params;

            try
            {

                object rec = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objArray, ref OwnerData);
                // After the call Params is reset to an empty string, so the caller does not get
                // back the array that the service may return through objArray.
                Params = "";
                return rec;
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Repeats the request on the channel that InicializaServer opened. Exceptions from
                // this call are not turned into COMException here.
                object rec = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objArray, ref OwnerData);
                Params = "";
                return rec;
            }
            catch (TimeoutException )
            {
                InicializaServer();
                object rec = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objArray, ref OwnerData);
                Params = "";
                return rec;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        /// <summary>
        /// Data is converted before the try, so a Data that is neither DBNull nor an object[]
        /// raises InvalidCastException directly to the caller instead of a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] p;
            // DBNull becomes the one-element array [""]; any other value must already be an
            // object[].
            if (Data is DBNull == false)
                p = (object[])Data;
            else
            {
                p = new object[1];
                p[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, p);
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                // A communication failure reconnects and retries once, while the timeout branch
                // below reports the inactivity notice and does not retry.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, p);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as AS_DataRequest: one retry after a reconnect for
        /// communication failures, and none for timeouts.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// OwnerData is passed by ref straight through to the service, so the value the service
        /// returns replaces the caller's value.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Row and OwnerData are forwarded unchanged, and OwnerData comes back through ref as the
        /// service sets it. Only communication failures trigger a reconnect and one retry.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// This is the only Midas member with no reconnect. Communication failures and timeouts are
        /// both reported as COMException, and the channel is left as it is.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException communicationEx)
            {
                throw new COMException(communicationEx.Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion // Interfaz Midas IAppServer

        #region // Private Methods...

        /// <summary>
        /// Opens a new channel and logs in again with the saved login data. The contract requires a
        /// session, so a fresh channel starts without the old login. A login result of 1, which a
        /// transport failure also gives, aborts with the error text.
        /// </summary>
        private void InicializaServer()
        {
            // Set_Appserver aborts the current channel before replacing it, so the old session is
            // discarded even if the relogin that follows fails.
            Set_Appserver(g_servidor, g_puerto);
            // ProgramLogin stores g_data_in again, and any return code other than 1 is treated as
            // success.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }



        #endregion // Private Methods
        
        /// <summary>
        /// Aborts the current channel, opens a new one and records the arguments for later
        /// reconnects.
        /// </summary>
        public void Set_Appserver(string servidor, string puerto)
        {
            g_servidor = servidor;
            g_puerto = puerto;
            // Abort, not Close, drops the old channel at once, whatever state it is in.
            if (com != null)
                ((IClientChannel)com).Abort();
            // No login is sent here; a session-bound call on the new channel needs a ProgramLogin
            // first.
            com = (new ServiceWrapper<IKGnAplogWCF>(servidor, puerto)).Channel;
        }
        #region // WCF...
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #endregion // WCF...

        #region IKGnAplog Members

        /// <summary>
        /// Sends the login array and hands back the service's result code, output array and error
        /// text. Unlike the other methods, transport failures return 1 instead of throwing, which
        /// lets InicializaServer turn them into its own COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            object[] parray;
            try
            {
                // The input is saved before the cast and the call, so it replaces the relogin data
                // even when this login fails.
                g_data_in = p_data_in;

                // A non-array input throws InvalidCastException, which the last catch rethrows as
                // a COMException with its message only.
                parray = (object[])p_data_in;
                object[] parray1;

                int res = com.ProgramLogin(parray, out parray1, out p_txtError);
                p_data_out = parray1;
                return res;
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException c)
            {
                // Transport failures do not throw here. The caller gets 1, the data output set to
                // the integer 0, and the exception message as the error text.
                p_data_out = 0;
                p_txtError = c.Message;
                return 1;
            }
            catch (TimeoutException t)
            {
                // A timeout is handled exactly like a transport failure: result 1, data output 0,
                // and the exception text as the error.
                p_data_out = 0;
                p_txtError = t.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// Passes an array to the service's generic entry point and returns its result code and
        /// output array. No reconnect is tried; communication failures and timeouts both report the
        /// inactivity notice.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] parray;
            // DBNull input is sent as [""]. Any other input must be an object[], and because it is
            // cast outside the try, a wrong type reaches the caller as InvalidCastException.
            if (pDataIN is DBNull)
            {
                parray = new object[1];
                parray[0] = "";
            }
            else
                parray = (object[])pDataIN;
            try
            {
                object[] parray1;

                int res = com.Generic(parray, out parray1);
                pDataOUT = parray1;
                return res;
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException c)
            {
                throw new COMException(c.GetType().FullName + Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's DateTime unchanged. Like the methods after it, it puts two spaces
        /// between the exception type name and the text, and like all of them except EjecutarSQL it
        /// does not reconnect.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException c)
            {
                throw new COMException(c.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Sends the program code and returns nothing; success is known only from the absence of a
        /// COMException.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException c)
            {
                throw new COMException(c.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Forwards a program array and three strings, and returns the service's output array
        /// through pDataOUT. The cast is inside the try, so a wrong input type becomes a
        /// COMException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] parray;

                parray = (object[])pArrPrograma;
                object[] parray1;
                com.BuscarPathProgramaArreglo(parray, pStParams, pStTipUsua, pStCodUsua, out parray1);
                pDataOUT = parray1;
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException c)
            {
                throw new COMException(c.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged; the input must be an object[].
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {

                object[] parray;

                parray = (object[])pDataIN;

                return com.GenerarRMT(parray);
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException c)
            {
                throw new COMException(c.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns nothing; success is known only from the absence of a COMException.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] parray;
                parray = (object[])pDataIN;

                com.AsignaEmpresa(parray);

            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException c)
            {
                throw new COMException(c.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        /// <summary>
        /// Sends an SQL request array and returns the service's result code, output array and error
        /// text. Both communication failures and timeouts reconnect and send the same request
        /// again, whereas AS_ApplyUpdates does not resend after a timeout.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] parray, parray1;

                parray = (object[])pDataIN;

                int res = com.EjecutarSQL(parray, out parray1, out pStError);
                pDataOUT = parray1;
                return res;
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException)
            {
                // InicializaServer throws a COMException when the relogin returns 1, and in that
                // case the request is not resent.
                InicializaServer();

                // pDataIN is cast again because the variables declared in the try are out of scope
                // here.
                object[] parray, parray1;

                parray = (object[])pDataIN;

                int res = com.EjecutarSQL(parray, out parray1, out pStError);
                pDataOUT = parray1;
                return res;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] parray, parray1;

                parray = (object[])pDataIN;

                int res = com.EjecutarSQL(parray, out parray1, out pStError);
                pDataOUT = parray1;
                return res;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion

        #region //IDisposable Members

        /// <summary>
        /// A faulted channel must be aborted, because Close on a faulted channel throws. Channels
        /// replaced by Set_Appserver are already aborted.
        /// </summary>
        public void Dispose()
        {
            // com is null only if Set_Appserver was never called, and in that case there is
            // nothing to release.
            if (com != null)
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
        }
        #endregion //IDisposable Members
        
    }
}
