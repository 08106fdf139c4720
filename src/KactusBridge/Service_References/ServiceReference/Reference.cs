/*
 * Declares the WCF service contract that ServerProxy's channel is typed by:
 * ServerProxy.Set_Appserver gets the channel from a ServiceWrapper over this interface, and every
 * ServerProxy method forwards to the operation of the same name here. The contract is
 * session-bound, so each channel carries one server session, and ServerProxy re-sends its saved
 * login data after a communication failure before retrying some calls. Each operation is routed by
 * its Action URI, not by the C# method name.
 */
namespace KactusBridge.ServiceReference {
    using System;
    
    
    /// <summary>
    /// SessionMode.Required means the binding must support sessions, or the channel cannot be
    /// opened. ConfigurationName is the contract name that endpoint entries in the config file must
    /// use; it differs from the interface name.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmReemdWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IProxyService {
        
        /// <summary>
        /// ServiceKnownType(object[]) lets parameters declared as object carry an object[] through
        /// serialization. This applies here and to every operation below that has the attribute.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmReemdWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmReemdWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        /// <summary>
        /// Params is object[] here, while ServerProxy takes it as object and wraps a single
        /// non-array value in a one-element array before calling.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmReemdWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmReemdWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        /// <summary>
        /// Data must already be an array; ServerProxy swaps DBNull for a one-element array holding
        /// an empty string.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmReemdWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmReemdWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmReemdWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmReemdWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmReemdWCF/AS_GetParams", ReplyAction="http://kactus/IKNmReemdWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmReemdWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmReemdWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmReemdWCF/AS_Execute", ReplyAction="http://kactus/IKNmReemdWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        /// <summary>
        /// ServerProxy.InicializaServer treats a return of 1 as a failed login and throws pStError
        /// as a COMException.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmReemdWCF/ProgramLogin", ReplyAction="http://kactus/IKNmReemdWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        /// <summary>
        /// ServerProxy sends a one-element array holding an empty string when the COM caller passes
        /// DBNull.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmReemdWCF/Generic", ReplyAction="http://kactus/IKNmReemdWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmReemdWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmReemdWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmReemdWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmReemdWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmReemdWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmReemdWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmReemdWCF/GenerarRMT", ReplyAction="http://kactus/IKNmReemdWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmReemdWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmReemdWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        /// <summary>
        /// ServerProxy retries this call once after logging in again if it hits a communication or
        /// timeout error, so the server may run the statement twice.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmReemdWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmReemdWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
