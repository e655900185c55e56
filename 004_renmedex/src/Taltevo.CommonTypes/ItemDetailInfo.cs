/*
 * ItemInfo is the full item contract built on ItemInfoSlim. It adds size, color, quality,
 * paper-count fields, the eBook link and sales quantities. It can be built empty, from a slim item
 * through the base constructor, or as a copy of another ItemInfo. The copy also recomputes the
 * offer price and discount rather than copying them. NetWeight adds the weights of dependent items
 * to the item's own weight. DownloadLink is a separate contract for one named, grouped download
 * with its URL and sort order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Taltevo.CommonTypes.Types;

namespace Taltevo.CommonTypes
{
    [DataContract]
    [Serializable]
    [KnownType(typeof(ItemInfoSlim))]
    public class ItemInfo : ItemInfoSlim
    {
        #region ctor
        public ItemInfo() { }

        public ItemInfo(ItemInfoSlim slim) : base(slim)
        { 

        }

        /// <summary>
        /// This constructor chains to the parameterless base constructor, not base(slim). Only the
        /// properties assigned below are copied, and any others, such as ReturnedQuantity, keep
        /// whatever that constructor leaves. ItemClassSlim gets a new ItemClassInfoSlim built from
        /// the source, so the copy does not share that object. EBook and the other values are
        /// assigned directly.
        /// </summary>
        public ItemInfo(ItemInfo item)
        {
            if (item.ItemClassSlim != null)
                this.ItemClassSlim = new ItemClassInfoSlim(item.ItemClassSlim);
            this.ID = item.ID;
            this.ItemCode = item.ItemCode;
            this.FGEditionID = item.FGEditionID;
            this.FGEdition = item.FGEdition;
            this.FGAuthor = item.FGAuthor;
            this.FGCopiesPrinted = item.FGCopiesPrinted;
            this.FGLastPrintedDate = item.FGLastPrintedDate;
            this.FGReleaseDate = item.FGReleaseDate;
            this.FGSaleUnit = item.FGSaleUnit;
            this.FGSynopsis = item.FGSynopsis;
            this.FGTotalPages = item.FGTotalPages;
            this.UOMType = item.UOMType;
            this.Rate = item.Rate;
            this.Price = item.Price;
            this.MRP = item.MRP;
            // The offer counts only while OfferExpiryDate is today or later on the local clock.
            // When the expiry is null or past, OfferPrice becomes 0. Otherwise it takes the
            // source's OfferPrice, or 0 when that is null.
            this.OfferPrice = item.OfferExpiryDate == null || item.OfferExpiryDate.Value.Date < DateTime.Now.Date ? decimal.Zero : item.OfferPrice.GetValueOrDefault();
            // Must run after OfferPrice is set, because it reads the new value. For Price 500 and
            // an active OfferPrice of 450, Discount is 50. With no active offer, OfferPrice is 0,
            // so Discount is 0.
            this.Discount = OfferPrice != null && OfferPrice != decimal.Zero ? Price - OfferPrice : 0;
            this.OfferName = item.OfferName;
            this.OfferExpiryDate = item.OfferExpiryDate;
            this.Weight = item.Weight;
            this.Size = item.Size;
            this.Color = item.Color;
            this.Quality = item.Quality;
            this.IsEBook = item.IsEBook;
            this.EBook = item.EBook;
            this.IsNewRelease = item.IsNewRelease;
            this.IsAvailableForPreorder = item.IsAvailableForPreorder;
            this.IsOnlinePurchaseAvailable = item.IsOnlinePurchaseAvailable;
            this.IsSaleble = item.IsSaleble;
            this.IsToBeReleased = item.IsToBeReleased;
            this.PagesPerForm = item.PagesPerForm;
            this.SheetsPerReam = item.SheetsPerReam;
            this.ReamsPerBundle = item.ReamsPerBundle;
            this.SoldQuantity = item.SoldQuantity;
            this.CurrentStock = item.CurrentStock;
            this.UserID = item.UserID;
            this.IsCompiled = item.IsCompiled;
            this.UID = item.UID;
        }
        #endregion
        #region Public Properties

        [DataMember]
        public long? EBook { get; set; }

        [DataMember]
        public ItemSize Size { get; set; }

        [DataMember]
        public string Color { get; set; }

        [DataMember]
        public ItemQuality Quality { get; set; }

        [DataMember]
        public short? PagesPerForm { get; set; }

        [DataMember]
        public short? SheetsPerReam { get; set; }

        [DataMember]
        public short? ReamsPerBundle { get; set; }

        #region navigation properties

        [DataMember]
        public long? UserID { get; set; }

        #endregion

        [DataMember]
        public decimal NetWeight => Weight + (DependentItems?.Sum(t => t.Weight) ?? 0);

        /// <summary>
        /// These two quantities lack DataMember, so DataContractSerializer leaves them out,
        /// although Serializable-based serialization still includes them.
        /// </summary>
        public long? SoldQuantity { get; set; }

        public long? ReturnedQuantity { get; set; }


        #endregion
    }

    #region supporting

    [DataContract]
    [Serializable]
    public class DownloadLink
    {
        #region Properties

        [DataMember]
        public long ID { get; set; }

        /// <summary>
        /// A decimal, so values such as 1.5 can place a link between 1 and 2 without renumbering
        /// the others.
        /// </summary>
        [DataMember]
        public decimal SortOrder { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Url { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string Group { get; set; }

        [DataMember]
        public DateTime LastUpdated { get; set; }

        /// <summary>
        /// A plain bool, false unless it is set.
        /// </summary>
        [DataMember]
        public bool RequiresEmail { get; set; }
        #endregion
    }

    #endregion

}
