/*
 * Defines the enums of the OM types namespace that are exchanged through DataContractSerializer:
 * ping instructions, licence tiers, entity kinds, case and rule kinds, and reference kinds. Each
 * member marked EnumMember without a Value is written on the wire by its name, so renaming a
 * member changes the contract, while its number matters to code that casts or stores it.
 * Description attributes hold display text, which can differ from the member name.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
namespace OMTypes
{
    /// <summary>
    /// Zero is None, so an instruction field left at its default reads as None.
    /// </summary>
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
    /// <summary>
    /// Unlike the other enums here, this contract sets an explicit namespace, so it matches only
    /// peers that use that same namespace string. Custom sits at 100, which leaves 8 to 99 unnamed.
    /// </summary>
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
    /// <summary>
    /// Byte-backed, so values must stay within 0 to 255. Number 9 is skipped, so a stored 9 casts
    /// to an unnamed value. Any is 0 and is what an unset field holds.
    /// </summary>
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
        [EnumMember]
        [Description("Acts")]
        Act = 11,
        /// <summary>
        /// From here on some members, like this one, have no Description, so code that reads that
        /// attribute must fall back to something else for them.
        /// </summary>
        [EnumMember]
        Article = 12,
        [EnumMember]
        Circular = 13,
        [EnumMember]
        CircularNotification = 14,
        [EnumMember]
        Content = 15,
        [EnumMember]
        [Description("GOI Decisions")]
        GSR = 16,
        [EnumMember]
        ImportantFAQ = 17,
        [EnumMember]
        [Description("Notifications")]
        Notification = 18,
        [EnumMember]
        OldModelQuestion = 19,
        [EnumMember]
        Patch = 20,
        [EnumMember]
        QRConsumerUpdate = 21,
        [EnumMember]
        Subject = 22,
        [EnumMember]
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
    /// <summary>
    /// Each value is a char literal widened to its int code, so Rule is 82 ('R') and Sec is 67
    /// ('C'). The Description is a separate short code that need not match the letter, as Sec shows
    /// with 'C' against "SEC".
    /// </summary>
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
        [EnumMember]
        [Description("ACT")]
        Act = 'a',
        /// <summary>
        /// Lower-case letters give codes apart from the upper-case ones, so ActRule 'b' (98) does
        /// not clash with Art 'B' (66), and Act 'a' (97) does not clash with Appendix 'A' (65).
        /// </summary>
        [EnumMember]
        [Description("ACTRULE")]
        ActRule = 'b',
        [EnumMember]
        [Description("ACTDONE")]
        ActDone = 'c',
        [EnumMember]
        [Description("ACTUPD")]
        ActUpdate = 'd',
        [EnumMember]
        [Description("ACT1956")]
        Act1956_57_58_66 = 'e',
        [EnumMember]
        [Description("SM")]
        SM = 'm',
        [EnumMember]
        [Description("STD")]
        Std = 's',
        [EnumMember]
        [Description("RC")]
        RuleContent = 'r',
        [EnumMember]
        [Description("W13")]
        Content_Write_W13 = 'w',
        /// <summary>
        /// All and Any use '*' (42) and '?' (63), so they cannot collide with any letter-coded
        /// member.
        /// </summary>
        [EnumMember]
        [Description("ALL")]
        All = '*',
        [EnumMember]
        [Description("ANY")]
        Any = '?',
        [EnumMember]
        Attachments = 'h',
        [EnumMember]
        Audit = 'u',
        [EnumMember]
        Calculator = 'k',
        [EnumMember]
        Image = 'g',
        [EnumMember]
        Recommend = 'n',
        [EnumMember]
        ShelfLife = 'l',
        [EnumMember]
        Slideshow = 'o',
        [EnumMember]
        ZipUnzip = 'z'
    }

    /// <summary>
    /// Byte-backed with no zero member, so an unset field holds 0, which names neither Image nor
    /// PDF.
    /// </summary>
    [DataContract]
    public enum ReferenceType:byte
    {
        [EnumMember]
        Image = 1,
        [EnumMember]
        PDF = 2
    }
}
