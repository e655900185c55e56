/*
 * A serializable reference to another record: its numeric ID and title, the kind of reference, and
 * the entity type it points at.
 */
using System;
using System.Runtime.Serialization;

namespace OMTypes
{
    [DataContract(Namespace = "https://www.swamypublishers.com")]
    public class OMReference
    {
        [DataMember]
        public long ID { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public ReferenceType RefType { get; set; }

        [DataMember]
        public EntityType EType { get; set; }
    }
}
