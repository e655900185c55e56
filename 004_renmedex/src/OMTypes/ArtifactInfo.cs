/*
 * Carries an artifact's name, short index, reference type and entity type as a data contract, and
 * all four properties are marked for serialization.
 */
using Taltevo.CommonTypes;
using System;
using System.Runtime.Serialization;

namespace OMTypes
{
    /// <summary>
    /// Represents Artifact
    /// </summary>
    [DataContract]
    public class ArtifactInfo
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public short Index { get; set; }
        [DataMember]
        public ReferenceType RefType { get; set; }
        [DataMember]
        public EntityType EType { get; set; }
    }

}
