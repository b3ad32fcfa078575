namespace AssistLogService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="RemoteServiceReference1.AssistLog")]
    internal interface IAssistLog {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/AssistLog/Record", ReplyAction="http://tempuri.org/AssistLog/RecordResponse")]
        RecordResult Record(string aa, string bb, string cc, string hh, string ii, string jj);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/AssistLog/Record", ReplyAction="http://tempuri.org/AssistLog/RecordResponse")]
        System.Threading.Tasks.Task<RecordResult> RecordAsync(string aa, string bb, string cc, string hh, string ii, string jj);
    }
}
