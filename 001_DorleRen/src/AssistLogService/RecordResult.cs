namespace AssistLogService {
    
    
    /// <summary>
    /// The reply of IAssistLog.Record. Its generated data members are not in these sources, and no
    /// caller reads any of them.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    internal class RecordResult {
    }
}
