/*
 * Exposes the Valvarex database operations and the IAppServer data-provider calls to COM clients
 * by forwarding each call to a session-based WCF channel of IKactusService. Set_Appserver must run
 * first, since com stays null until then. ProgramLogin keeps its input in g_data_in, and
 * InicializaServer uses that data, with the saved server and path, to rebuild the channel and log
 * in again. AS_ApplyUpdates, AS_GetRecords and EjecutarSQL retry once after a communication error
 * or a timeout. AS_DataRequest, AS_GetProviderNames, AS_GetParams and AS_RowRequest retry once
 * only after a communication error. The other methods, and every failure that is not retried,
 * rethrow the error as a COMException. Dispose closes or aborts the channel.
 */
using System;
using Midas;
using KNmValvarexBD.ServiceReference;
using KactusDiscovery;
using System.ServiceModel;
using System.Runtime.InteropServices;

namespace KNmValvarexBD
{
    /// <summary>
    /// The ProgId lets late-bound COM clients create the class by name. With AutoDual, all its
    /// public members appear on a dual class interface, including AS_* members that IKNmValvarex
    /// does not declare.
    /// </summary>
    [Guid("35EACF0F-899C-422C-AB05-AD7DA8351739")]
    [ProgId("KNmValvarexBD.KNmValvarex")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KNmValvarex : IKNmValvarex, IAppServer, IDisposable
    {
        /// <summary>
        /// WCF channel proxy that every forwarding call uses. Set_Appserver replaces it, and so
        /// does InicializaServer through Set_Appserver.
        /// </summary>
        IKactusService com = null;

        /// <summary>
        /// Login input captured by ProgramLogin. InicializaServer replays it, and g_data_out
        /// receives that replayed login's output.
        /// </summary>
        object g_data_in;
        object g_data_out;

        /// <summary>
        /// Error text from the replayed login, used as the COMException message when that login
        /// returns 1.
        /// </summary>
        string g_Txterror;
        /// <summary>
        /// Last server and path passed to Set_Appserver, kept so InicializaServer can rebuild the
        /// channel without the caller.
        /// </summary>
        string g_server;
        string g_path;

        /// <summary>
        /// Session-expired text added after the exception type name when a communication error or
        /// timeout is reported instead of retried.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// COM activation needs a public parameterless constructor. No channel exists until
        /// Set_Appserver is called.
        /// </summary>
        public KNmValvarex()
        {

        }
        /// <summary>
        /// Builds a fresh channel from the saved server and path, then logs in again with the input
        /// saved by the last ProgramLogin call. Callers then retry their operation on the new
        /// channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_server, g_path);

            // A return of 1 counts as a failed login. ProgramLogin returns 0 when the login itself
            // hits a communication error or timeout, so in that case nothing is thrown here.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// A null result is turned into DBNull.Value, which COM interop hands to the caller as a
        /// null Variant rather than an empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, System.Object Delta, int MaxErrors, out int ErrorCount, ref System.Object OwnerData)
        {
            try
            {
                object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                {
                    return System.DBNull.Value;
                }
                return obj;
            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so this catch must come
                // before the CommunicationException one. A fault raised by the service is
                // therefore reported, not retried.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Single retry on the rebuilt channel. This call sits inside a catch block, so a
                // second failure skips the sibling handlers and reaches the caller unwrapped.
                InicializaServer();
                object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                {
                    return System.DBNull.Value;
                }
                return obj;
            }
            catch (TimeoutException)
            {
                // TimeoutException is not a CommunicationException, so timeouts need their own
                // retry branch.
                InicializaServer();
                object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                {
                    return System.DBNull.Value;
                }
                return obj;
            }
            catch (Exception e)
            {
                // The type name is joined to the message with no separator, for example
                // "System.InvalidCastException" followed directly by the text.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        /// <summary>
        /// The service contract takes a typed object[] for Params, so any Variant is normalized
        /// first. For example, Params = 5 becomes {5}, DBNull becomes {""}, and an existing
        /// object[] passes through unchanged.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref System.Object Params, ref System.Object OwnerData)
        {
            if (CommandText == null)
            {
                // A null CommandText is replaced by an empty string before it is sent.
                CommandText = "";
            }

            if (Params is DBNull)
            {
                // DBNull is first replaced by an empty string, so the wrapping below yields {""}.
                Params = "";
            }

            object[] objectParams;

            if (Params is object[])
            {
                objectParams = (object[])Params;
            }
            else
            {
                objectParams = new object[1];
                objectParams[0] = Params;
            }

            try
            {
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objectParams, ref OwnerData);
                // The array returned in objectParams is not copied back, so after a successful
                // call the caller's Params is always an empty string.
                Params = "";
                return obj;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Retries with the same objectParams after the channel is rebuilt.
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objectParams, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objectParams, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or an object[]. The cast runs before the try block, so any other
        /// type throws InvalidCastException without a COMException wrapper.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objectParams;

            if (!(Data is DBNull))
            {
                objectParams = (object[])Data;
            }
            else
            {
                objectParams = new object[1];
                objectParams[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, objectParams);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, objectParams);
            }
            catch (TimeoutException e)
            {
                // Unlike AS_GetRecords, a timeout here is not retried. It is reported as the type
                // name followed by the session-expired text.
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        /// <summary>
        /// Follows the AS_DataRequest pattern: a communication error gets one retry after
        /// reinitializing, and a timeout is reported with the session-expired text.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref System.Object OwnerData)
        {
            try
            {
                // Any change the service makes to OwnerData reaches the caller through the ref
                // parameter.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        public object AS_RowRequest(string ProviderName, System.Object Row, int RequestType, ref System.Object OwnerData)
        {
            try
            {
                // Row and RequestType are passed through unchanged, and the service result is
                // returned as is.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        /// <summary>
        /// No retry at all: a communication error is reported with its own message. The service's
        /// changes to Params and OwnerData come back through the ref parameters.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref System.Object Params, ref System.Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Saves server and path first, because InicializaServer calls back into this method with
        /// the saved values. It then replaces com with the Channel of a new ServiceWrapper built
        /// from them.
        /// </summary>
        public void Set_Appserver(string server, string path)
        {
            g_server = server;
            g_path = path;
            com = new ServiceWrapper<IKactusService>(server, path).Channel;
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// WCF channel proxies implement IClientChannel, so the cast works. A faulted channel must
        /// be aborted, because Close on it throws.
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


        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {


            try
            {
                // The input is saved before the call, so InicializaServer can replay it even if
                // this login fails.
                g_data_in = p_data_in;
                object[] pDataOUT;
                // The cast to object[] is inside the try block, so a wrong input type is reported
                // through the final catch as a COMException.
                int intReturn = com.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);

                p_data_out = pDataOUT;

                return intReturn;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // On a communication error or timeout the method returns 0 with the exception text
                // in p_txtError, and p_data_out holds the integer 0 rather than an array.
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
        /// DBNull input becomes {""}. Any other value must be an object[], and the cast runs
        /// outside the try block.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] objectParams;

            if (pDataIN is DBNull)
            {
                objectParams = new object[1];
                objectParams[0] = "";
            }
            else
            {
                objectParams = (object[])pDataIN;
            }

            try
            {
                object[] oData;

                int intReturn = com.Generic(objectParams, out oData);

                pDataOUT = oData;

                return intReturn;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // No retry here: communication errors and timeouts both become the type name
                // followed by the session-expired text.
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // The date comes from the service, not from the local clock.
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // In this and the following methods, the type name and the message are separated
                // by two spaces.
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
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
                // pStCodProg is passed through unchanged, and nothing is returned.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] oData;

                // The program array is cast inside the try block, and the result array is handed
                // back as a Variant through pDataOUT.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out oData);

                pDataOUT = oData;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The service's integer result is returned as is.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // The input must be an object[]. A wrong type is reported by the final catch.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Retries once after both a communication error and a timeout. pStError is filled by the
        /// service and not by this class.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] oData;

                int intReturn = com.EjecutarSQL((object[])pDataIN, out oData, out pStError);

                pDataOUT = oData;

                return intReturn;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                object[] oData;

                // The input is cast again for the retry. If the reinitializing login returns 1,
                // InicializaServer throws before this call runs.
                int intReturn = com.EjecutarSQL((object[])pDataIN, out oData, out pStError);

                pDataOUT = oData;

                return intReturn;
            }
            catch (TimeoutException )
            {
                InicializaServer();

                object[] oData;

                int intReturn = com.EjecutarSQL((object[])pDataIN, out oData, out pStError);

                pDataOUT = oData;

                return intReturn;
            }
            catch (Exception e)
            {
                // A failure that is not retried, including a bad input cast, is reported as the
                // type name, two spaces and the message.
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
    }
}
