/*
 * Declares the remote contract that KCoConen calls through its channel, with one request-reply
 * operation per forwarding method, each bound to a fixed Action and ReplyAction.
 * SessionMode.Required means the binding must support sessions, so every channel is its own
 * session. After Set_Appserver replaces the channel, InicializaServer logs in again on it.
 * ServiceKnownType(object[]) on most operations lets the serializer accept object arrays inside
 * object-typed parameters and results.
 */
namespace KCoConenBD.ServiceReference {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKCoConenWCF", SessionMode=global::System.ServiceModel.SessionMode.Required)]
    public interface IKCoConenWCF {
        
        /// <summary>
        /// The Action strings must match the service's exactly. Changing one on only one side makes
        /// the other end refuse the message.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKCoConenWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKCoConenWCF/AS_ApplyUpdatesResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        /// <summary>
        /// Params is typed object[] here but object in the COM method, so AS_GetRecords wraps
        /// single values into an array before calling.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKCoConenWCF/AS_GetRecords", ReplyAction="http://kactus/IKCoConenWCF/AS_GetRecordsResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        /// <summary>
        /// Data is object[], which matches the cast and the DBNull substitution in AS_DataRequest.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKCoConenWCF/AS_DataRequest", ReplyAction="http://kactus/IKCoConenWCF/AS_DataRequestResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        /// <summary>
        /// This operation takes no arguments and, unlike the other AS_ operations, declares no
        /// known type.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKCoConenWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKCoConenWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKCoConenWCF/AS_GetParams", ReplyAction="http://kactus/IKCoConenWCF/AS_GetParamsResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKCoConenWCF/AS_RowRequest", ReplyAction="http://kactus/IKCoConenWCF/AS_RowRequestResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKCoConenWCF/AS_Execute", ReplyAction="http://kactus/IKCoConenWCF/AS_ExecuteResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        /// <summary>
        /// KCoConen.InicializaServer checks this int result and treats 1 as a failed login.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKCoConenWCF/ProgramLogin", ReplyAction="http://kactus/IKCoConenWCF/ProgramLoginResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKCoConenWCF/Generic", ReplyAction="http://kactus/IKCoConenWCF/GenericResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        /// <summary>
        /// This is the only operation returning a DateTime, and KCoConen passes it to the COM
        /// caller unchanged.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKCoConenWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKCoConenWCF/BuscarFechaServidorResponse")]
        global::System.DateTime BuscarFechaServidor();
        
        /// <summary>
        /// The operation is void but not one-way. The client still waits for the reply, so faults
        /// and timeouts from it reach ActualizarSalidas.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKCoConenWCF/ActualizarSalidas", ReplyAction="http://kactus/IKCoConenWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        /// <summary>
        /// The result comes back only through the out array, since the operation returns nothing.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKCoConenWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKCoConenWCF/BuscarPathProgramaArregloResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKCoConenWCF/GenerarRMT", ReplyAction="http://kactus/IKCoConenWCF/GenerarRMTResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKCoConenWCF/AsignaEmpresa", ReplyAction="http://kactus/IKCoConenWCF/AsignaEmpresaResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        /// <summary>
        /// It has the same shape as ProgramLogin: an int status plus an output array and error
        /// text. This is the only one of these operations that KCoConen retries after reconnecting.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKCoConenWCF/EjecutarSQL", ReplyAction="http://kactus/IKCoConenWCF/EjecutarSQLResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
