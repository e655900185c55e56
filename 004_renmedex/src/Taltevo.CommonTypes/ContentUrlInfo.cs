using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using OMTypes;

namespace Taltevo.CommonTypes
{
    /// <summary>Where an item's content is, with its related queries, GOI decisions and versions.</summary>
    [DataContract]
    [Serializable]
    public class ContentUrlInfo
    {
        [DataMember]
        public string Url { get; set; }

        [DataMember]
        public IList<ForumItemDetail> Queries { get; set; }

        [DataMember]
        public IList<GIDInfo> GIDs { get; set; }

        [DataMember]
        public IList<RuleInfo> Versions { get; set; }
    }

    /// <summary>The answer to a download request: queued, or why not and what to buy.</summary>
    [DataContract]
    [Serializable]
    public class DownloadRequestResult
    {
        [DataMember]
        public bool Queued { get; set; }

        [DataMember]
        public bool IAPPurchased { get; set; }

        [DataMember]
        public string ErrorReason { get; set; }

        [DataMember]
        public string IAPRef { get; set; }
    }
}
