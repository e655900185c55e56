/*
 * Data contracts for multiple-choice questions, search requests, content updates and text
 * references, plus the OMNumber key scheme and a text cleaner. OMNumber.MakeKey normalizes a
 * number and a date into a 'number|ddMMyyyy' key and passes it through ReplaceSpecialChars.
 * SplitKey splits such a key back apart, and IsEvenNumber inspects it. Property initializers set
 * defaults only for objects built in code; a data-contract serializer does not run them, so absent
 * members deserialize as null, zero or false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

namespace OMTypes
{
    [DataContract(Namespace="https://www.swamypublishers.com")]
    [Serializable]
    public class MCQInfoMini
    {
        [DataMember]
        public string Subject { get; set; }

        [DataMember]
        public Int16 SubjectID { get; set; }

        [DataMember]
        public long? QuestionID { get; set; }

        [DataMember]
        public long? PID { get; set; }

        [DataMember]
        public int? QuestionNo { get; set; }

        [DataMember]
        public string Question { get; set; }

        [DataMember]
        public string QuestionHtml { get; set; }

        [DataMember]
        public List<MCQAnswerInfo> Choices { get; set; }

        [DataMember]
        public bool? IsValidated { get; set; }

        [DataMember]
        public bool IsDeleted { get; set; }

        [DataMember]
        public string Ref { get; set; } = string.Empty;

        [DataMember]
        public string RefHtml { get; set; } = string.Empty;

        [DataMember]
        public string BookRef { get; set; } = string.Empty;

        [DataMember]
        public string Explanation { get; set; } = string.Empty;
    }

    [DataContract(Namespace="https://www.swamypublishers.com")]
    [Serializable]
    public class MCQInfoPack
    {
        [DataMember]
        public IList<MCQInfoMini> MCQForSubject { get; set; }

        [DataMember]
        public bool IsCompleted { get; set; }

        [DataMember]
        public bool IsFree { get; set; }

        [DataMember]
        public bool IsTestMode { get; set; }

        [DataMember]
        public int Score { get; set; }

        /// <summary>
        /// Title and SubjectNames hold fixed placeholder text until a caller assigns real values.
        /// </summary>
        [DataMember]
        public string Title { get; set; } = "SAMPLE MCQ";

        [DataMember]
        public string SubjectNames { get; set; } = "CONSTITUTION OF INDIA";

        /// <summary>
        /// Count is a separate value that defaults to 10; nothing here keeps it in step with the
        /// number of items in MCQForSubject.
        /// </summary>
        [DataMember]
        public int Count { get; set; } = 10;
    }
    

    [DataContract(Namespace="https://www.swamypublishers.com")]
    [Serializable]
    public class MCQSearchBySubject
    {
        [DataMember]
        public string[] Subjects { get; set; }

        [DataMember]
        public int? FetchCount { get; set; }

        [DataMember]
        public string SearchText { get; set; }

        [DataMember]
        public bool? IsValidated { get; set; }
    }

    [DataContract(Namespace="https://www.swamypublishers.com")]
    public class OMContentUpdateInfo
    {
        [DataMember]
        public string HTML { get; set; }

        [DataMember]
        public Int16? AnnualIndex { get; set; }

        [DataMember]
        public Int16? Year { get; set; }

        [DataMember]
        public Int16? OMIndex { get; set; }

        [DataMember]
        public Int16? SNIndex { get; set; }

        [DataMember]
        public Int16? SNYear { get; set; }

        [DataMember]
        public DateTime FileTimeUtc { get; set; }

        [DataMember]
        public bool ForceUpdate { get; set; }

        [DataMember]
        public bool SyncOnUpdate { get; set; }

        public override string ToString()
        {
            // Null indexes print as 0, so an unset value and a zero look the same. The labels map
            // SNI to SNIndex, SNY to SNYear, ANI to AnnualIndex, ANY to Year and UPI to OMIndex.
            return $"SNI - {this.SNIndex.GetValueOrDefault()}, SNY - {this.SNYear.GetValueOrDefault()}, ANI - {this.AnnualIndex.GetValueOrDefault()}, ANY - {this.Year.GetValueOrDefault()}, UPI - {this.OMIndex.GetValueOrDefault()}";
        }
    }

    #region Data Contracts

    [DataContract(Namespace="https://www.swamypublishers.com")]
    [Serializable]
    public class OMNumber
    {
        /// <summary>
        /// These are public fields rather than properties. Key below is derived from Number and
        /// Dated only; AuxDate plays no part in it.
        /// </summary>
        [DataMember]
        public string Number;

        [DataMember]
        public DateTime Dated;

        [DataMember]
        public DateTime? AuxDate;

        public override string ToString()
        {
            // ToShortDateString follows the current culture, so this text is for display and does
            // not have the format of a key.
            string info = string.Format("{0} dated {1}", this.Number, this.Dated.ToShortDateString());
            if (this.AuxDate.HasValue)
            {
                info += ", dated " + this.AuxDate.Value.ToShortDateString();
            }
            return info;
        }

        #region utility functions

        /// <summary>
        /// Recomputed on every read. The empty private setter lets a data-contract serializer write
        /// Key out while discarding any incoming value.
        /// </summary>
        [DataMember]
        public string Key
        {
            get
            {
                return MakeKey(this.Number, this.Dated);
            }
            private set { }
        }

        /// <summary>
        /// Trims the number, strips leading zeros and turns '&amp;' into 'and', then appends '|'
        /// and the date as ddMMyyyy and cleans the whole key. For example, ' 007&amp;A ' gives
        /// '7andA|' followed by eight date digits. A null om throws NullReferenceException. Because
        /// of the '|', the result is never empty, so ReplaceSpecialChars never returns null here.
        /// </summary>
        public static string MakeKey(string om, DateTime date)
        {
            return (om.Trim().TrimStart('0').Replace("&", "and") + "|" + date.ToString("ddMMyyyy")).ReplaceSpecialChars();
        }

        /// <summary>
        /// Returns the normalized number rather than the text originally passed to MakeKey, and
        /// sets no AuxDate. A key without '|' throws IndexOutOfRangeException, and a date part not
        /// in ddMMyyyy form throws FormatException.
        /// </summary>
        public static OMNumber SplitKey(string key)
        {
            var parts = key.Split('|');
            var date = DateTime.ParseExact(parts[1], "ddMMyyyy", CultureInfo.InvariantCulture);
            return new OMNumber()
            {
                Number = parts[0],
                Dated = date
            };
        }

        public bool IsEvenNumber()
        {
            return IsEvenNumber(this.Key);
        }

        /// <summary>
        /// A case-sensitive substring test, so only keys built from numbers containing these
        /// uppercase markers match.
        /// </summary>
        public static bool IsEvenNumber(string OMKey)
        {
            return OMKey.Contains("EVENNUMBER") || OMKey.Contains("EVENNO");
        }

        #endregion
    }

    /// <summary>
    /// Uses an http namespace string where most types here use https, so its XML names fall in a
    /// distinct namespace and clients must use the same string.
    /// </summary>
    [DataContract(Namespace = "http://www.swamypublishers.com")]
    public class OMTextReferenceInfo
    {
        [DataMember]
        public OMNumber OM { get; set; }

        [DataMember]
        public int StartIndex { get; set; }

        [DataMember]
        public int Length { get; set; }

        [DataMember]
        public bool IsError { get; set; }

        [DataMember]
        public string OMDisplay { get; set; }
    }

    [DataContract(Namespace = "http://www.swamypublishers.com")]
    public class RuleTextReferenceInfo
    {
        [DataMember]
        public string Rule { get; set; }

        [DataMember]
        public string Clause { get; set; }

        [DataMember]
        public int StartIndex { get; set; }

        [DataMember]
        public int Length { get; set; }

        [DataMember(IsRequired = false)]
        public int? SubjectStart { get; set; }

        [DataMember(IsRequired = false)]
        public int? SubjectLength { get; set; }

        [DataMember]
        public int DisplayStart { get; set; }

        [DataMember]
        public int DisplayEnd { get; set; }

        [DataMember]
        public string Subject { get; set; }

        [DataMember]
        public bool IsError { get; set; }

        [DataMember]
        public string RuleDisplay { get; set; }

        [DataMember]
        public bool IsRefApplicable { get; set; }

        [DataMember]
        public bool IsRuleCreation { get; set; }

        [DataMember]
        public bool IsUpdateLink { get; set; } = true;
    }

    [DataContract(Namespace = "https://www.swamypublishers.com")]
    public class ReferenceInfo
    {
        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public bool IsValid { get; set; }
    }

    [DataContract(Namespace = "https://www.swamypublishers.com")]
    public class RuleContentUpdateInfo
    {
        [DataMember]
        public string HTML { get; set; }

        [DataMember]
        public string Subject { get; set; }

        [DataMember]
        public string RuleIndex { get; set; }

        [DataMember]
        public Int16 Version { get; set; }

        [DataMember]
        public DateTime FileTimeUtc { get; set; }

        [DataMember]
        public bool ForceUpdate { get; set; }

        [DataMember]
        public bool SyncOnUpdate { get; set; }

        [DataMember]
        public string RuleType { get; set; } = "rule";
    }

    #endregion

    public static class OMUtils
    {
        /// <summary>
        /// Null or empty input returns null, not an empty string. The replacements run in the
        /// listed order, each on the output of the previous one. Typographic dashes and quotes
        /// become ASCII, the listed currency tags become a numeric HTML entity plus a space,
        /// several symbols become named entities, and a few C1 control code points become a space,
        /// a quote, a dash or nothing. The double-space step is a single pass, so four spaces
        /// become two. The result is trimmed and may contain HTML entities.
        /// </summary>
        public static string ReplaceSpecialChars(this string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }
            return str.Replace('—', '-').Replace('’', '\'').Replace('‘', '\'')
                    .Replace("<RS.>", "&#x20B9; ")
                    .Replace("<RS./>", "&#x20B9; ")
                    .Replace("<RS/>", "&#x20B9; ")
                    .Replace("<RS>", "&#x20B9; ")
                    .Replace("<Rs.>", "&#x20B9; ")
                    .Replace("<Rs./>", "&#x20B9; ")
                    .Replace("<Rs/>", "&#x20B9; ")
                    .Replace("<Rs>", "&#x20B9; ")
                    .Replace("<rs.>", "&#x20B9; ")
                    .Replace("<rs>", "&#x20B9; ")
                    .Replace("<rs/>", "&#x20B9; ")
                    .Replace("<rs./>", "&#x20B9; ")
                    .Replace("  ", " ")
                    .Replace("“", @"""")
                    .Replace("”", @"""")
                    .Replace("…", "...")
                    .Replace("ä", "&auml;")
                    .Replace("«", "&raquo;")
                    .Replace("»", "&raquo;")
                    .Replace("÷", "&divide;")
                    .Replace("¾", "&frac34;")
                    .Replace("½", "&frac12;")
                    .Replace("¼", "&frac14")
                    .Replace("©", " ")
                    .Replace("–", "-")
                    .Replace("\u0091", " ")
                    .Replace("®", " ")
                    .Replace("\u0094", "\"")
                    .Replace("\u0095", "")
                    .Replace("\u0096", "-")
                    .Replace("¦", "")
                    .Replace("¬", "")
                    .Replace("\u00AD", "&shy;")   // SOFT HYPHEN
                    .Replace("×", "&times;")
                    .Replace("à", "")
                    .Replace("¬", "")
                    .Replace("©", "&#xa9;")
                    .Replace("\u00A0", " ")
                    .Trim();

        }

    }
}
