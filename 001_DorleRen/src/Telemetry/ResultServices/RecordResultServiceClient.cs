using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading.Tasks;
using IRecordResultService = AssistLogService.IAssistLog;
using RecordResponse = AssistLogService.RecordResult;
namespace Telemetry.ResultServices {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    internal class RecordResultServiceClient : System.ServiceModel.ClientBase<IRecordResultService>, IRecordResultService {
        public RecordResultServiceClient() {
        }
        public RecordResultServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        public RecordResultServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        public RecordResultServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        public RecordResultServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        public RecordResponse Record(string first, string second, string third, string fourth, string fifth, string sixth) {
            return base.Channel.Record(first, second, third, fourth, fifth, sixth);
        }
        public Task<RecordResponse> RecordAsync(string first, string second, string third, string fourth, string fifth, string sixth) {
            return base.Channel.RecordAsync(first, second, third, fourth, fifth, sixth);
        }
    }
}
