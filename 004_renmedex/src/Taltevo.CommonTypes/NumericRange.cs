/*
 * A range over any value type, in which either bound may be null.
 */
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes
{
    [DataContract]
    public class NumericRange<T> where T : struct
    {
        [DataMember]
        public T? Min { get; set; }

        [DataMember]
        public T? Max { get; set; }
    }
}
