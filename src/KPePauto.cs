using System;
using System.Runtime.InteropServices;
using KPePautoBD.ServiceReference;
using System.ServiceModel;

namespace KPePautoBD
{

    /// <summary>
    /// COM-visible wrapper over the WCF channel. Every call converts exceptions into COMException,
    /// and some calls reconnect and retry once.
    /// </summary>
    [ComVisible(true)]
    [Guid("805222C8-2A94-4746-8CD4-E3915AA388C6")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KPePautoBD.KPePauto")]
    public class KPePauto : KPePautoBD.IKPePauto, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs; every forwarded call before then fails and is wrapped as
        /// a COMException.
        /// </summary>
        private ServiceReference.IKPePautoWCF com;

        //METODO QUE TRATA DE PONER DE NUEVO EN FUNCIONAMIENTO EL SERVIDOR EN CASO DE QUE SE HAYA CAIDO
        object g_data_in;
        /// <summary>
        /// Written only by the login replay in InicializaServer; the value is not read anywhere.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        string g_valueA;
        string g_valueB;
        /// <summary>
        /// Shared reconnect step for the retrying calls. Any exception it throws leaves the catch
        /// block and reaches the COM caller as it is.
        /// </summary>
        void InicializaServer()
        {
            // Rebuilds the channel from the last endpoint values, so Set_Appserver must have run
            // once before any reconnect; otherwise both values are null.
            Set_Appserver(g_valueA, g_valueB);
            // Logs in again with the input of the last ProgramLogin call. A result of 1, which a
            // communication failure inside ProgramLogin also returns, counts as failure.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }
        /// <summary>
        /// Fixed inactivity text sent to the caller in place of the original exception message for
        /// timeouts and some communication failures.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        //FIN METODO QUE TRATA DE PONER DE NUEVO EN FUNCIONAMIENTO EL SERVIDOR EN CASO DE QUE SE HAYA CAIDO

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result from the service is returned as DBNull, so the COM caller always
                // gets a variant value.
                if (data == null)
                    return System.DBNull.Value;
                else
                    return data;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            //METODO QUE TRATA DE PONER DE NUEVO EN FUNCIONAMIENTO EL SERVIDOR EN CASO DE QUE SE HAYA CAIDO
            catch (CommunicationException)
            {
                // Retries exactly once. A second communication failure or timeout in this block is
                // not caught by the later handlers and escapes without being wrapped.
                InicializaServer();
                object data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data == null)
                    return System.DBNull.Value;
                else
                    return data;
            }
            catch (TimeoutException ex)
            {
                // The server may already have applied the delta, so it is not sent again; only
                // the channel is rebuilt for the next call.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            //FIN METODO QUE TRATA DE PONER DE NUEVO EN FUNCIONAMIENTO EL SERVIDOR EN CASO DE QUE SE HAYA CAIDO
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service receives an empty string in place of a null command text.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull argument is turned into an empty string first, so the service never
            // receives DBNull.
            if (Params is System.DBNull)
            {
                Params = "";
            }
            object[] mParams;
            // A value that is not an object array is wrapped in a one-element array, because the
            // contract takes object[]. For example, "" becomes { "" }.
            if ((Params is System.Object[]) && !(Params is System.DBNull))
                mParams = (System.Object[])Params;
            else
            {
                mParams = new object[1];
                mParams[0] = Params;
            }
            try
            {
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref mParams, ref OwnerData);
                // The caller's Params is reset to an empty string; whatever the service returned
                // through mParams is not passed back.
                Params = "";
                return data;

            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            //METODO QUE TRATA DE PONER DE NUEVO EN FUNCIONAMIENTO EL SERVIDOR EN CASO DE QUE SE HAYA CAIDO
            catch (CommunicationException)
            {
                InicializaServer();
                // The retry reuses mParams as left by the failed call.
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref mParams, ref OwnerData);
                Params = "";
                return data;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref mParams, ref OwnerData);
                Params = "";
                return data;
            }
            //FIN METODO QUE TRATA DE PONER DE NUEVO EN FUNCIONAMIENTO EL SERVIDOR EN CASO DE QUE SE HAYA CAIDO
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);

            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] p_Data;

            // Any value other than DBNull must already be an object array, or the cast throws
            // before the try block and the exception reaches the caller unwrapped.
            if (!(Data is System.DBNull))
                p_Data = (object[])Data;
            else
            {
                p_Data = new object[1];
                p_Data[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, p_Data);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            //METODO QUE TRATA DE PONER DE NUEVO EN FUNCIONAMIENTO EL SERVIDOR EN CASO DE QUE SE HAYA CAIDO
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, p_Data);
            }
            catch (TimeoutException ex)
            {
                // Unlike AS_GetRecords, a timeout here is not retried. The
                // caller gets the exception type name plus the inactivity text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            //FIN METODO QUE TRATA DE PONER DE NUEVO EN FUNCIONAMIENTO EL SERVIDOR EN CASO DE QUE SE HAYA CAIDO
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);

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
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            //METODO QUE TRATA DE PONER DE NUEVO EN FUNCIONAMIENTO EL SERVIDOR EN CASO DE QUE SE HAYA CAIDO
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            //FIN METODO QUE TRATA DE PONER DE NUEVO EN FUNCIONAMIENTO EL SERVIDOR EN CASO DE QUE SE HAYA CAIDO
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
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
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            //METODO QUE TRATA DE PONER DE NUEVO EN FUNCIONAMIENTO EL SERVIDOR EN CASO DE QUE SE HAYA CAIDO
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            //FIN METODO QUE TRATA DE PONER DE NUEVO EN FUNCIONAMIENTO EL SERVIDOR EN CASO DE QUE SE HAYA CAIDO
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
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
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            //METODO QUE TRATA DE PONER DE NUEVO EN FUNCIONAMIENTO EL SERVIDOR EN CASO DE QUE SE HAYA CAIDO
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            //FIN METODO QUE TRATA DE PONER DE NUEVO EN FUNCIONAMIENTO EL SERVIDOR EN CASO DE QUE SE HAYA CAIDO
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);

            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // No reconnect or retry here. Communication failures go to the caller with their
                // original message.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);

            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast so that InicializaServer can replay this login later.
                g_data_in = p_data_in;
                // A value that is not an object array throws InvalidCastException, which becomes a
                // COMException.
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;
                int res = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return res;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication failures and timeouts are reported as the failure return 1 with the
                // message in p_txtError, instead of an exception.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataIN_;
            object[] pDataOUT_;

            // DBNull is sent as { "" }. Any other non-array value fails the cast outside the try
            // block and is not wrapped.
            if (pDataIN is System.DBNull)
            {
                pDataIN_ = new object[1];
                pDataIN_[0] = "";
            }

            else
                pDataIN_ = (object[])pDataIN;

            try
            {
                int data = com.Generic(pDataIN_, out pDataOUT_);
                pDataOUT = pDataOUT_;
                return data;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No retry here; the caller always sees the inactivity text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);

            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Two spaces separate the type name from the message, unlike the data-provider
                // calls above.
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

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);

            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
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

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast sits inside the try block, so a wrong argument type comes back as a
                // wrapped InvalidCastException.
                object[] pArrPrograma_ = (object[])pArrPrograma;
                object[] pDataOUT_;
                com.BuscarPathProgramaArreglo(pArrPrograma_, pStParams, pStTipUsua, pStCodUsua, out pDataOUT_);
                pDataOUT = pDataOUT_;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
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

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pDataIN_ = (object[])pDataIN;
                return com.GenerarRMT(pDataIN_);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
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

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pDataIN_ = (object[])pDataIN;
                com.AsignaEmpresa(pDataIN_);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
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

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataIN_ = (object[])pDataIN;
                object[] pDataOUT_;
                int res = com.EjecutarSQL(pDataIN_, out pDataOUT_, out pStError);
                pDataOUT = pDataOUT_;
                return res;

            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

            //METODO QUE TRATA DE PONER DE NUEVO EN FUNCIONAMIENTO EL SERVIDOR EN CASO DE QUE SE HAYA CAIDO
            catch (CommunicationException)
            {
                InicializaServer();
                // The cast is repeated because the variable from the try block is out of scope
                // here.
                object[] pDataIN_ = (object[])pDataIN;
                object[] pDataOUT_;
                // The retry runs the SQL again, whether or not the failed first attempt reached
                // the server.
                int res = com.EjecutarSQL(pDataIN_, out pDataOUT_, out pStError);
                pDataOUT = pDataOUT_;
                return res;
            }
            catch (TimeoutException ex)
            {
                // The server may already have run the statement, so it is not sent again; only
                // the channel is rebuilt for the next call.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            //FIN METODO QUE TRATA DE PONER DE NUEVO EN FUNCIONAMIENTO EL SERVIDOR EN CASO DE QUE SE HAYA CAIDO
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // Aborts the previous channel before replacing it. The endpoint values are kept for
            // InicializaServer.
            if (com != null)
                ((System.ServiceModel.IClientChannel)com).Abort();
            com = new KactusDiscovery.ServiceWrapper<KPePautoBD.ServiceReference.IKPePautoWCF>(valueA,valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel must be aborted, because Close on it throws.
                if (((System.ServiceModel.IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                    return;
                }
                ((System.ServiceModel.IClientChannel)com).Close();
            }
        }
    }
}
