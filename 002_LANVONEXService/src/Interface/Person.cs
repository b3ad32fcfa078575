using System.Runtime.Serialization;

namespace LANVONEX.Interface
{
    /// <summary>
    /// The answer of <see cref="IBase.AccessRight"/>.
    /// </summary>
    [DataContract]
    public class Person
    {
        [DataMember]
        public string name { get; set; }

        [DataMember]
        public int age { get; set; }

        /// <summary>
        /// The tests read 0 here for age 27 and 1 for age 28.
        /// </summary>
        [DataMember]
        public int right { get; set; }
    }
}
