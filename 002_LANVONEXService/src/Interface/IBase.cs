using System.ServiceModel;

namespace LANVONEX.Interface
{
    /// <summary>
    /// The LANVONEX service contract, implemented by <c>LANVONEX.Service.MyBaseService</c>.
    /// </summary>
    [ServiceContract]
    public interface IBase
    {
        /// <summary>
        /// Returns the person and access right for the given age.
        /// </summary>
        [OperationContract]
        Person AccessRight(int age);
    }
}
