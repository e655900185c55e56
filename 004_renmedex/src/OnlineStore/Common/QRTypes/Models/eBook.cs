/*
 * eBook data contracts. EBook combines a slim item detail, rental info, magazine details and a
 * list of builds, and it derives its latest usable build from that list. EBookBuildInfo describes
 * one build: its formats, with one URL per format, its rental options, its access window and its
 * version text. EBookRentalInfo carries a rental period and a fallback build, and it works out
 * expiry from the period's own start and end dates. EBookContentInfo carries build content inline
 * as a Base64 string, and EBookBuildAddParams pairs an ID with a build to add.
 */
using Taltevo.CommonTypes.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes
{
    [DataContract]
    public class EBook
    {
        #region Properties

        [DataMember]
        public ItemInfoSlim Detail { get; set; }

        [DataMember]
        public EBookRentalInfo RentalInfo { get; set; }

        [DataMember]
        public MagazineInfo Magazine { get; set; }

        [DataMember]
        public IList<EBookBuildInfo> Builds { get; set; }

        [DataMember]
        public DateTime LastUpdated { get; set; }

        /// <summary>
        /// Not a DataMember, so it is recomputed on each read and never serialized. It returns null
        /// when Builds is null or has no enabled build. Otherwise it returns the enabled build with
        /// the highest BuildNumber. For builds 3 (disabled), 2 and 1, it yields 2.
        /// OrderByDescending is stable, so when two builds tie, the one listed first wins.
        /// </summary>
        public EBookBuildInfo LatestBuild => Builds?.Where(b => b.IsEnabled).OrderByDescending(b => b.BuildNumber).FirstOrDefault();

        [DataMember]
        public bool IsFree { get; set; }

        #endregion Properties
    }

    [DataContract]
    public class EBookBuildAddParams
    {
        #region Properties

        [DataMember]
        public long ID { get; set; }

        [DataMember]
        public EBookBuildInfo Build { get; set; }

        #endregion Properties
    }

    [DataContract]
    public class BuildFormat
    {
        #region Properties

        [DataMember]
        public EBookFormat Format { get; set; }

        [DataMember]
        public string Url { get; set; }

        #endregion Properties
    }

    [DataContract]
    public class EBookBuildInfo
    {
        #region Properties

        #region New eBooks migration properties (from SEB v2.0.1 onwards)

        [DataMember]
        public string UID { get; set; }

        #endregion New eBooks migration properties (from SEB v2.0.1 onwards)

        [DataMember]
        public long BuildID { get; set; }

        [DataMember]
        public long BuildNumber { get; set; }

        [DataMember]
        public long NoOfPages { get; set; }

        /// <summary>
        /// Defaults to "1.0" for a build created without a version.
        /// </summary>
        [DataMember]
        public string SEBVersion { get; set; } = "1.0";

        [DataMember]
        public IList<BuildFormat> AvailableFormats { get; set; }

        [DataMember]
        public DateTime UpdatedUtc { get; set; }

        [DataMember]
        public string ImageUrl { get; set; }

        [DataMember]
        public string PassPhrase { get; set; }

        /// <summary>
        /// Each entry is a value tuple that pairs a RentalType with its local and international
        /// prices.
        /// </summary>
        [DataMember]
        public IList<(RentalType rent, RentalPriceInfo priceInfo)> AllowedRentals { get; set; }

        [DataMember]
        public bool? IsAccessible { get; set; }

        [DataMember]
        public DateTime ReleaseDate { get; set; }

        [DataMember]
        public bool IsEnabled { get; set; }

        /// <summary>
        /// A byte, so 0 to 255. New builds start at 6 unless assigned otherwise.
        /// </summary>
        [DataMember]
        public byte UpdateAccessMonthsLimit { get; set; } = 6;

        /// <summary>
        /// Computed and not serialized. BuildNumber 7 with the default SEBVersion gives "7, Format
        /// v1.0".
        /// </summary>
        public string BuildVersion => $"{BuildNumber}, Format v{SEBVersion}";

        [DataMember]
        public DateTime? AccessStart { get; set; }

        [DataMember]
        public DateTime? AccessEnd { get; set; }

        #endregion Properties
        public override string ToString() => $"{BuildNumber}";
    }

    [DataContract]
    public class RentalPriceInfo
    {
        #region Properties

        [DataMember]
        public decimal? Local { get; set; }

        [DataMember]
        public decimal? International { get; set; }

        #endregion Properties
    }

    [DataContract]
    public class EBookRentalInfo
    {
        #region Properties

        [DataMember]
        public long ID { get; set; }

        [DataMember]
        public long UserID { get; set; }

        [DataMember]
        public DateTime StartDate { get; set; }

        [DataMember]
        public DateTime EndDate { get; set; }

        [DataMember]
        public RentalType Rental { get; set; }

        [DataMember]
        public RentalPriceInfo RentalPrice { get; set; }

        [DataMember]
        public EBookBuildInfo FallbackBuild { get; set; }

        /// <summary>
        /// Measures EndDate minus StartDate, not the time left until now. Math.Round uses
        /// round-half-to-even, so 36 hours (1.5 days) gives 2 and 60 hours (2.5 days) also gives 2.
        /// The cast to int holds because the span between two DateTime values is at most about 3.65
        /// million days.
        /// </summary>
        public int DaysToExpiry() => (int)Math.Round((EndDate - StartDate).TotalDays);

        /// <summary>
        /// True when the rounded span is 0 or less, so any period of 12 hours or less counts as
        /// expired, since 0.5 rounds to 0. A period whose EndDate is before StartDate counts as
        /// expired too.
        /// </summary>
        public bool IsExpired => DaysToExpiry() <= 0;

        #endregion Properties
    }

    [DataContract]
    public class MagazineInfo
    {
        #region Properties

        [DataMember]
        public bool IsMagazine { get; set; }

        [DataMember]
        public bool IsCurrentIssue { get; set; }

        [DataMember]
        public short IssueMonth { get; set; }

        [DataMember]
        public short IssueYear { get; set; }

        #endregion Properties
    }

    [DataContract]
    public class EBookContentInfo
    {
        #region Properties

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string Edition { get; set; }

        /// <summary>
        /// A short, narrower than EBookBuildInfo.BuildNumber, which is a long, so only build
        /// numbers up to 32767 fit here.
        /// </summary>
        [DataMember]
        public short BuildNumber { get; set; }

        [DataMember]
        public string ContentBase64String { get; set; }

        /// <summary>
        /// Defaults to EBookFormat.AYR for new instances.
        /// </summary>
        [DataMember]
        public EBookFormat Format { get; set; } = EBookFormat.AYR;

        [DataMember]
        public string FileName { get; set; }

        #endregion Properties
    }
}
