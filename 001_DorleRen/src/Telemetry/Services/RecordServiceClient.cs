using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading.Tasks;
namespace Telemetry.Services {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    internal class RecordServiceClient : System.ServiceModel.ClientBase<IRecordService>, IRecordService {
        public RecordServiceClient() {
        }
        public RecordServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        public RecordServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        public RecordServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        public RecordServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        public void Record(string first, string second, string third, string fourth, string fifth, string sixth, string seventh, string eighth, string ninth) {
            base.Channel.Record(first, second, third, fourth, fifth, sixth, seventh, eighth, ninth);
        }
        public Task RecordAsync(string first, string second, string third, string fourth, string fifth, string sixth, string seventh, string eighth, string ninth) {
            return base.Channel.RecordAsync(first, second, third, fourth, fifth, sixth, seventh, eighth, ninth);
        }
        public void Record1(string first, string second, string third, string fourth, string fifth, string sixth, string seventh, string eighth, string ninth, string tenth, string eleventh) {
            base.Channel.Record1(first, second, third, fourth, fifth, sixth, seventh, eighth, ninth, tenth, eleventh);
        }
        public Task Record1Async(string first, string second, string third, string fourth, string fifth, string sixth, string seventh, string eighth, string ninth, string tenth, string eleventh) {
            return base.Channel.Record1Async(first, second, third, fourth, fifth, sixth, seventh, eighth, ninth, tenth, eleventh);
        }
    }
}
