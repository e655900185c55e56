/*
 * Defines the serializable data shapes for clarification queries and replies, searches over them,
 * ticket-keyed reply, reject and assign messages, and application release details. Only properties
 * marked as data members take part in serialization. The default values set in initializers and
 * the search constructor apply when an object is built in code.
 */
using Taltevo.CommonTypes;
using System;
using System.Runtime.Serialization;

namespace QRTypes
{
    [DataContract]
    public class ClarificationContent
    {
        [DataMember]
        public long ClarificationID { get; set; }

        [DataMember]
        public string Query { get; set; }

        [DataMember]
        public string Reply { get; set; }

        [DataMember]
        public string FormattedReplyHTML { get; set; }
         
        /// <summary>
        /// A query starts out as plain text, while a reply starts out as Docx, so callers sending
        /// another format must set each property explicitly.
        /// </summary>
        [DataMember]
        public DataFormat QueryFormat { get; set; } = DataFormat.PlainText;

        [DataMember]
        public DataFormat ReplyFormat { get; set; } = DataFormat.Docx;
    }

    [DataContract]
    public class ClarificationSearchCriteria : KeywordSearchCriteria
    {
        /// <summary>
        /// Sets default paging for a new search: first page (PageIndex 1), at most 200 items per
        /// fetch, and TotalItemsCount left null.
        /// </summary>
        public ClarificationSearchCriteria()
        {
            PagingData = new Types.PageInfo()
            {
                FetchCount = 200,
                PageIndex = 1,
                TotalItemsCount = null
            };
        }

        [DataMember]
        public string CustomerCode { get; set; }

        [DataMember]
        public string Ticket { get; set; }

        /// <summary>
        /// Nullable, so a criteria object can carry no status at all, unlike a plain enum, which
        /// would always hold a value.
        /// </summary>
        [DataMember]
        public ClarificationStatus? Status { get; set; }
    }

    [DataContract]
    public class TeldaLiaReply
    {
        [DataMember]
        public string TicketNo { get; set; }

        [DataMember]
        public string Reply { get; set; }

        [DataMember]
        public string FormattedReplyHTML { get; set; }

        /// <summary>
        /// Defaults to Docx, matching ReplyFormat in ClarificationContent.
        /// </summary>
        [DataMember]
        public DataFormat Format { get; set; } = DataFormat.Docx;
    }

    [DataContract]
    public class TeldaLiaRejectReply
    {
        [DataMember]
        public string TicketNo { get; set; }

        [DataMember]
        public string Reason { get; set; }
    }

    [DataContract]
    public class TeldaLiaAssign
    {
        [DataMember]
        public string TicketNo { get; set; }

        [DataMember]
        public string Name { get; set; }
    }

    [DataContract]
    public class MellelixAppInfo
    {
        [DataMember]
        public string AppUID { get; set; }
        [DataMember]
        public string CurrentVersion { get; set; }
        [DataMember]
        public DateTime ReleaseDate { get; set; }
        [DataMember]
        public string DownloadLink { get; set; }
        [DataMember]
        public string DownloadLink32 { get; set; }
        [DataMember]
        public string DownloadLink64 { get; set; }
        [DataMember]
        public string ReleasNotesLink { get; set; }
        [DataMember]
        public long UpdateSize { get; set; }
        [DataMember]
        public bool IsEnabled { get; set; }
    }
}
