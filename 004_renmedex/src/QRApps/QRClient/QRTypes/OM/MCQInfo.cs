/*
 * Defines the MCQ contracts. MCQSearchCriteria extends KeywordSearchCriteria with optional filters
 * and a page request. OMSubjectInfo pairs a subject ID with its name. MCQInfo is one question with
 * its subject, numbering, four inline choice and answer pairs, a Choices list, a reference and
 * status flags, annotated for data-annotation validation and display order. MCQAnswerInfo is one
 * choice, and MCQHistoryInfo links an MCQ ID and timestamp to an MCQInfoMini.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Taltevo.CommonTypes;
using Taltevo.CommonTypes;

namespace OMTypes
{
    [Serializable]
    [DataContract(Namespace = "https://www.bookhouse.example")]
    public class MCQSearchCriteria : KeywordSearchCriteria
    {
        [DataMember]
        public string Subject { get; set; }
        [DataMember]
        public string FGCode { get; set; }
        [DataMember]
        public string FGEdition { get; set; }
        [DataMember]
        public string Reference { get; set; }
        [DataMember]
        public string SearchText { get; set; }
        /// <summary>
        /// Index, Year, IsValidated and IsSynchronized are nullable, so each filter can be left
        /// unset rather than forced to 0 or false.
        /// </summary>
        [DataMember]
        public int? Index { get; set; }
        [DataMember]
        public Int16? Year { get; set; }
        [DataMember]
        public bool? IsValidated { get; set; }
        [DataMember]
        public bool? IsSynchronized { get; set; }
        [DataMember]
        public Types.PageInfo PageData { get; set; }
        /// <summary>
        /// Calls the base constructor first, then replaces PageData with a fresh page request.
        /// </summary>
        public MCQSearchCriteria()
            : base()
        {
            // The default page request asks for page 1 with 20 items per fetch and leaves the
            // total count null. For example, a new criteria object with no changes requests the
            // first 20 matches.
            PageData = new Types.PageInfo() { FetchCount = 20, PageIndex = 1, TotalItemsCount = null };
        }


    }

    [Serializable]
    [DataContract(Namespace = "https://www.bookhouse.example")]
    public class OMSubjectInfo
    {
        [DataMember]
        public Int16 SubjectID { get; set; }
        [DataMember]
        public string SubjectName { get; set; }
    }

    [Serializable]
    [DataContract(Namespace = "https://www.bookhouse.example")]
    public class MCQInfo
    {
        /// <summary>
        /// Required, so validation fails with "Invalid Subject!" when Subject is null.
        /// </summary>
        [DataMember]
        [Required(ErrorMessage = "Invalid Subject!")]
        public OMSubjectInfo Subject { get; set; }
        [DataMember]
        public long PID { get; set; }
        /// <summary>
        /// Nullable, and Display gives it Order 0, the first position among the ordered members.
        /// </summary>
        [DataMember]
        [Display(Name = "ID", Order = 0)]
        public Int64? QuestionID { get; set; }
        [DataMember]
        [Display(Name = "SeqNo", Order = 1)]
        public int QSeqNo { get; set; }
        [DataMember]
        [Required]
        [Display(Name = "QuestionNo", Order = 2)]
        public int QuestionNo { get; set; }
        /// <summary>
        /// Initialised to an empty string, so it is never null on a freshly built instance.
        /// </summary>
        [DataMember]
        [Display(Name = "SUBJECT", Order = 3)]
        public string SubjectAbbr { get; set; } = string.Empty;
        /// <summary>
        /// Required, so a null or empty question fails validation with "Invalid Question!".
        /// </summary>
        [DataMember]
        [Required(ErrorMessage = "Invalid Question!")]
        [Display(Name = "Question", Order = 4)]
        public string Question { get; set; }

        /// <summary>
        /// Display shows it under the same name as Question, at the next order position.
        /// </summary>
        [DataMember]
        [Display(Name = "Question", Order = 5)]
        public string QuestionHtml { get; set; }

        /// <summary>
        /// Each ChoiceN string is paired with the AnswerN flag after it, and every Answer flag
        /// displays under the name "ANSWER".
        /// </summary>
        [DataMember]
        [Display(Name = "CHOICE1", Order = 6)]
        public string Choice1 { get; set; }
        [DataMember]
        [Display(Name = "ANSWER", Order = 7)]
        public bool Answer1 { get; set; }
        [DataMember]
        [Display(Name = "CHOICE2", Order = 8)]
        public string Choice2 { get; set; }
        [DataMember]
        [Display(Name = "ANSWER", Order = 8)]
        public bool Answer2 { get; set; }
        [DataMember]
        [Display(Name = "CHOICE3", Order = 10)]
        public string Choice3 { get; set; }
        [DataMember]
        [Display(Name = "ANSWER", Order = 11)]
        public bool Answer3 { get; set; }
        [DataMember]
        [Display(Name = "CHOICE4", Order = 12)]
        public string Choice4 { get; set; }
        [DataMember]
        [Display(Name = "ANSWER", Order = 13)]
        public bool Answer4 { get; set; }
        /// <summary>
        /// Required, so a null or empty reference fails validation with "Invalid Reference!".
        /// </summary>
        [DataMember]
        [Required(ErrorMessage = "Invalid Reference!")]
        [Display(Name = "Reference", Order = 14)]
        public string Reference { get; set; }

        /// <summary>
        /// Initialised to an empty string, like SubjectAbbr.
        /// </summary>
        [DataMember]
        public string RefHtml { get; set; } = string.Empty;
        [DataMember]
        [Required]
        public Int16 Year { get; set; }
        /// <summary>
        /// Holds choices as MCQAnswerInfo entries, separately from the four inline Choice and
        /// Answer properties, and is marked Required.
        /// </summary>
        [DataMember]
        [Required]
        public List<MCQAnswerInfo> Choices { get; set; }
        [DataMember]
        public DateTime CreatedUTC { get; set; }
        /// <summary>
        /// Nullable, unlike CreatedUTC, so a question that was never updated can leave it unset.
        /// </summary>
        [DataMember]
        public DateTime? UpdatedUTC { get; set; }
        [DataMember]
        public Boolean IsValidated { get; set; }
        [DataMember]
        public Boolean IsSynchronized { get; set; }
        [DataMember]
        public Boolean IsDeleted { get; set; }
    }

    [Serializable]
    [DataContract(Namespace = "https://www.bookhouse.example")]
    public class MCQAnswerInfo
    {
        [DataMember]
        public Int64? QuestionID { get; set; }
        [DataMember]
        public Int64? ChoiceID { get; set; }
        /// <summary>
        /// Required, so a choice with null or empty text fails validation.
        /// </summary>
        [DataMember]
        [Required]
        public string Choice { get; set; }
        /// <summary>
        /// IsAnswer and Checked are separate flags on each choice.
        /// </summary>
        [DataMember]
        public bool IsAnswer { get; set; }
        [DataMember]
        public bool Checked { get; set; }
    }

    [Serializable]
    [DataContract(Namespace = "https://www.bookhouse.example")]
    public class MCQHistoryInfo
    {
        /// <summary>
        /// MCQID and CreatedDt are plain values that sit beside the nested McqInfoMini.
        /// </summary>
        [DataMember]
        public long MCQID { get; set; }
        [DataMember]
        public DateTime CreatedDt { get; set; }
        [DataMember]
        public MCQInfoMini McqInfoMini { get; set; }
    }
}
