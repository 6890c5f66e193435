using System;
using System.ServiceModel;


namespace AppServerClient.ServiceReference
{
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace="http://kactus", SessionMode=SessionMode.Required, ConfigurationName="ServiceReference.IKNmCosgtWCF")]
    public interface IAppServerService
    {
        #region IAppServer

        [OperationContract(Action = "http://kactus/IKNmCosgtWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKNmCosgtWCF/AS_ApplyUpdatesResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(String ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
       
        [OperationContract(Action = "http://kactus/IKNmCosgtWCF/AS_GetRecords", ReplyAction = "http://kactus/IKNmCosgtWCF/AS_GetRecordsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
      
        [OperationContract(Action = "http://kactus/IKNmCosgtWCF/AS_DataRequest", ReplyAction = "http://kactus/IKNmCosgtWCF/AS_DataRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
       
        [OperationContract(Action = "http://kactus/IKNmCosgtWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKNmCosgtWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [OperationContract(Action = "http://kactus/IKNmCosgtWCF/AS_GetParams", ReplyAction = "http://kactus/IKNmCosgtWCF/AS_GetParamsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmCosgtWCF/AS_RowRequest", ReplyAction = "http://kactus/IKNmCosgtWCF/AS_RowRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmCosgtWCF/AS_Execute", ReplyAction = "http://kactus/IKNmCosgtWCF/AS_ExecuteResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
           
        #endregion

        [OperationContract(Action = "http://kactus/IKNmCosgtWCF/ProgramLogin", ReplyAction = "http://kactus/IKNmCosgtWCF/ProgramLoginResponse")]
        [ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out String pStError);

        [OperationContract(Action = "http://kactus/IKNmCosgtWCF/Generic", ReplyAction = "http://kactus/IKNmCosgtWCF/GenericResponse")]
        [ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);

        [OperationContract(Action = "http://kactus/IKNmCosgtWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKNmCosgtWCF/BuscarFechaServidorResponse")]
        DateTime BuscarFechaServidor();

        [OperationContract(Action = "http://kactus/IKNmCosgtWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKNmCosgtWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(String pStCodProg);

        [OperationContract(Action = "http://kactus/IKNmCosgtWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKNmCosgtWCF/BuscarPathProgramaArregloResponse")]
        [ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [OperationContract(Action = "http://kactus/IKNmCosgtWCF/GenerarRMT", ReplyAction = "http://kactus/IKNmCosgtWCF/GenerarRMTResponse")]
        [ServiceKnownType(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);       

        [OperationContract(Action = "http://kactus/IKNmCosgtWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKNmCosgtWCF/AsignaEmpresaResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [OperationContract(Action = "http://kactus/IKNmCosgtWCF/EjecutarSQL", ReplyAction = "http://kactus/IKNmCosgtWCF/EjecutarSQLResponse")]
        [ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out String pStError);
    }
}
