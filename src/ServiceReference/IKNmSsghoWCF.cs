#pragma warning disable 1591

namespace KNmSsghoBD.ServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmSsghoWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKNmSsghoWCF
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmSsghoWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmSsghoWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount,ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmSsghoWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmSsghoWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText,ref object[] Params,ref object OwnerData);
                
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmSsghoWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmSsghoWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
                        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmSsghoWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmSsghoWCF/AS_GetProviderNamesResponse")]
     
        object AS_GetProviderNames();

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmSsghoWCF/AS_GetParams", ReplyAction="http://kactus/IKNmSsghoWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName,ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmSsghoWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmSsghoWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType,ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmSsghoWCF/AS_Execute", ReplyAction="http://kactus/IKNmSsghoWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText,ref object Params ,ref object OwnerData);
        

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmSsghoWCF/ProgramLogin", ReplyAction="http://kactus/IKNmSsghoWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmSsghoWCF/Generic", ReplyAction="http://kactus/IKNmSsghoWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);                

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmSsghoWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmSsghoWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
                        
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmSsghoWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmSsghoWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmSsghoWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmSsghoWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmSsghoWCF/GenerarRMT", ReplyAction="http://kactus/IKNmSsghoWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmSsghoWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmSsghoWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmSsghoWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmSsghoWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);

    }

  }

#pragma warning restore 1591
