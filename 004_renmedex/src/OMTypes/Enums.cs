using System;
using System.Runtime.Serialization;
using System.ComponentModel;
namespace OMTypes
{
    [DataContract]
    public enum PingInstruction : int
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        Lock = 1,
        [EnumMember]
        Marked = 2,
        [EnumMember]
        SuspendLicence = 3

    }
    [DataContract(Namespace = "http://www.books-publisher.example")]
    [Serializable]
    public enum AppLicenseType : short
    {
        [EnumMember]
        Free = 1,
        [EnumMember]
        Trial = 2,
        [EnumMember]
        Standard = 3,
        [EnumMember]
        Premium = 4,
        [EnumMember]
        Gold = 5,
        [EnumMember]
        Ultimate = 6,
        [EnumMember]
        Enterprise = 7,
        [EnumMember]
        Custom = 100
    }
    [DataContract]
    public enum EntityType : byte
    {
        [EnumMember]
        Any = 0,
        [EnumMember]
        [Description("Office Memorandums")]
        OM = 1,
        [EnumMember]
        [Description("Case Laws")]
        CaseLaw = 2,
        [EnumMember]
        [Description("Reader's Forum")]
        ReadersForum = 3,
        [EnumMember]
        [Description("Announcements")]
        Announcement = 4,
        [EnumMember]
        [Description("Rules")]
        Rule = 5,
        [EnumMember]
        [Description("CGHS")]
        CGHS = 6,
        [EnumMember]
        [Description("Multiple Choice Questions")]
        MCQ = 7,
        [EnumMember]
        [Description("Clarification")]
        Clarification = 8,
        [EnumMember]
        [Description("Cloudbooks")]
        Cloudbooks = 10,
        // Entities named by the parts and not listed above
        [Description("Acts")]
        Act = 11,
        Article = 12,
        Circular = 13,
        CircularNotification = 14,
        Content = 15,
        [Description("GOI Decisions")]
        GSR = 16,
        ImportantFAQ = 17,
        [Description("Notifications")]
        Notification = 18,
        OldModelQuestion = 19,
        Patch = 20,
        QRConsumerUpdate = 21,
        Subject = 22,
        Tweet = 23
    }
    [DataContract]
    public enum CaseType : byte
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        Tribunal = 1,
        [EnumMember]
        Apex = 2
    }
    [DataContract]
    public enum RuleType : int
    {
        [EnumMember]
        [Description("R")]
        Rule = 'R',
        [EnumMember]
        [Description("S")]
        Schedules = 'S',
        [EnumMember]
        [Description("F")]
        Forms = 'F',
        [EnumMember]
        [Description("A")]
        Appendix = 'A',
        [EnumMember]
        [Description("SEC")]
        Sec = 'C',
        [EnumMember]
        [Description("ART")]
        Art = 'B',
        [EnumMember]
        [Description("ANX")]
        Annexure = 'X',
        [EnumMember]
        [Description("ASEC")]
        MellelixSection = 'E',
        [EnumMember]
        [Description("IL")]
        Illustration = 'I',
        [EnumMember]
        [Description("TBL")]
        Table = 'T',
        // Rule types named by the parts and not listed above
        [Description("ACT")]
        Act = 'a',
        [Description("ACTRULE")]
        ActRule = 'b',
        [Description("ACTDONE")]
        ActDone = 'c',
        [Description("ACTUPD")]
        ActUpdate = 'd',
        [Description("ACT1956")]
        Act1956_57_58_66 = 'e',
        [Description("SM")]
        SM = 'm',
        [Description("STD")]
        Std = 's',
        [Description("RC")]
        RuleContent = 'r',
        [Description("W13")]
        Content_Write_W13 = 'w',
        [Description("ALL")]
        All = '*',
        [Description("ANY")]
        Any = '?',
        Attachments = 'h',
        Audit = 'u',
        Calculator = 'k',
        Image = 'g',
        Recommend = 'n',
        ShelfLife = 'l',
        Slideshow = 'o',
        ZipUnzip = 'z'
    }

    [DataContract]
    public enum ReferenceType:byte
    {
        [EnumMember]
        Image = 1,
        [EnumMember]
        PDF = 2
    }
}
