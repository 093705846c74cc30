using System;
using System.CodeDom.Compiler;
using System.ServiceModel;

namespace KNmRpeptBD.ServiceReference
{
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKNmRpeptWCF", SessionMode = SessionMode.Required)]
    public interface IKNmRpeptWCF
    {
        [OperationContract(Action = "http://kactus/IKNmRpeptWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKNmRpeptWCF/AS_ApplyUpdatesResponse"), ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmRpeptWCF/AS_GetRecords", ReplyAction = "http://kactus/IKNmRpeptWCF/AS_GetRecordsResponse"), ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmRpeptWCF/AS_DataRequest", ReplyAction = "http://kactus/IKNmRpeptWCF/AS_DataRequestResponse"), ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);

        [OperationContract(Action = "http://kactus/IKNmRpeptWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKNmRpeptWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();

        [OperationContract(Action = "http://kactus/IKNmRpeptWCF/AS_GetParams", ReplyAction = "http://kactus/IKNmRpeptWCF/AS_GetParamsResponse"), ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmRpeptWCF/AS_RowRequest", ReplyAction = "http://kactus/IKNmRpeptWCF/AS_RowRequestResponse"), ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmRpeptWCF/AS_Execute", ReplyAction = "http://kactus/IKNmRpeptWCF/AS_ExecuteResponse"), ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmRpeptWCF/ProgramLogin", ReplyAction = "http://kactus/IKNmRpeptWCF/ProgramLoginResponse"), ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

        [OperationContract(Action = "http://kactus/IKNmRpeptWCF/Generic", ReplyAction = "http://kactus/IKNmRpeptWCF/GenericResponse"), ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);

        [OperationContract(Action = "http://kactus/IKNmRpeptWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKNmRpeptWCF/BuscarFechaServidorResponse")]
        DateTime BuscarFechaServidor();

        [OperationContract(Action = "http://kactus/IKNmRpeptWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKNmRpeptWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [OperationContract(Action = "http://kactus/IKNmRpeptWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKNmRpeptWCF/BuscarPathProgramaArregloResponse"), ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [OperationContract(Action = "http://kactus/IKNmRpeptWCF/GenerarRMT", ReplyAction = "http://kactus/IKNmRpeptWCF/GenerarRMTResponse"), ServiceKnownType(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);

        [OperationContract(Action = "http://kactus/IKNmRpeptWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKNmRpeptWCF/AsignaEmpresaResponse"), ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [OperationContract(Action = "http://kactus/IKNmRpeptWCF/EjecutarSQL", ReplyAction = "http://kactus/IKNmRpeptWCF/EjecutarSQLResponse"), ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
