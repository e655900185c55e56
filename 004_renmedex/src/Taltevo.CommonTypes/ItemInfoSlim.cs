/*
 * Carries a catalogue item and its item class in a compact data-contract form. Copy constructors
 * duplicate a subset of fields into a new instance. The item holds pricing, offer, stock and
 * edition details, and can nest dependent items of its own type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes
{
    [DataContract]
    [Serializable]
    public class ItemInfoSlim
    {
        /// <summary>
        /// Declaring the copy constructor removes the implicit parameterless one, so it is written
        /// out to keep plain construction possible.
        /// </summary>
        public ItemInfoSlim() { }

        /// <summary>
        /// Copies only fourteen fields. The rest keep their defaults: FGCopiesPrinted,
        /// FGLastPrintedDate, FGTotalPages, UOMType, Rate, MRP, Discount, OfferName,
        /// OfferExpiryDate, ComboGrossPrice, Weight, DependentItems, UID and the remaining flags,
        /// so Weight is 0 and DependentItems is null. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public ItemInfoSlim(ItemInfoSlim slim)
        {
            this.ID = slim.ID;
            this.ItemCode = slim.ItemCode;
            // This is a reference copy: both items share one ItemClassInfoSlim object, so a change
            // made through either shows in both.
            this.ItemClassSlim = slim.ItemClassSlim;
            this.FGEditionID = slim.FGEditionID;
            this.FGEdition = slim.FGEdition;
            this.FGAuthor = slim.FGAuthor;
            this.FGSynopsis = slim.FGSynopsis;
            this.FGReleaseDate = slim.FGReleaseDate;
            this.FGSaleUnit = slim.FGSaleUnit;
            this.Price = slim.Price;
            this.OfferPrice = slim.OfferPrice;
            this.CurrentStock = slim.CurrentStock;
            this.IsEBook = slim.IsEBook;
            this.ItemExtraJson = slim.ItemExtraJson;
        }

        [DataMember]
        public long? ID { get; set; }

        [DataMember]
        public string ItemCode { get; set; }

        [DataMember]
        public ItemClassInfoSlim ItemClassSlim { get; set; }

        [DataMember]
        public long? FGEditionID { get; set; }

        [DataMember]
        public string FGEdition { get; set; }

        [DataMember]
        public string FGAuthor { get; set; }

        [DataMember]
        public int? FGCopiesPrinted { get; set; }

        [DataMember]
        public DateTime? FGLastPrintedDate { get; set; }

        [DataMember]
        public DateTime? FGReleaseDate { get; set; }

        [DataMember]
        public short FGSaleUnit { get; set; }

        [DataMember]
        public string FGSynopsis { get; set; }

        [DataMember]
        public short? FGTotalPages { get; set; }

        [DataMember]
        public UOMType UOMType { get; set; }

        [DataMember]
        public decimal Rate { get; set; }

        [DataMember]
        public decimal Price { get; set; }

        [DataMember]
        public decimal MRP { get; set; }

        /// <summary>
        /// OfferPrice, Discount, OfferName and OfferExpiryDate are all optional and travel apart
        /// from Price and MRP. Nothing here checks that they agree.
        /// </summary>
        [DataMember]
        public decimal? OfferPrice { get; set; }

        [DataMember]
        public decimal? Discount { get; set; }

        [DataMember]
        public string OfferName { get; set; }

        [DataMember]
        public DateTime? OfferExpiryDate { get; set; }

        [DataMember]
        public decimal? ComboGrossPrice { get; set; }

        [DataMember]
        public decimal Weight { get; set; }

        /// <summary>
        /// A list of further items of this same type, so items can nest to any depth.
        /// </summary>
        [DataMember]
        public IList<ItemInfoSlim> DependentItems { get; set; }

        [DataMember]
        public bool IsEBook { get; set; }

        [DataMember]
        public bool IsNewRelease { get; set; }

        [DataMember]
        public bool IsAvailableForPreorder { get; set; }

        [DataMember]
        public bool IsOnlinePurchaseAvailable { get; set; }

        [DataMember]
        public bool IsSaleble { get; set; }

        [DataMember]
        public bool IsToBeReleased { get; set; }

        [DataMember]
        public decimal CurrentStock { get; set; }

        [DataMember]
        public bool IsCompiled { get; set; }

        [DataMember]
        public string UID { get; set; }

        /// <summary>
        /// Extra item data as a JSON string, copied unchanged by the copy constructor.
        /// </summary>
        [DataMember]
        public string ItemExtraJson { get; set; }
    }

    [DataContract]
    [Serializable]
    public class ItemClassInfoSlim
    {
        public ItemClassInfoSlim() { }

        /// <summary>
        /// Copies all nine fields one by one. Each is a value type, nullable value or string, so
        /// the copy shares nothing mutable with the source. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public ItemClassInfoSlim(ItemClassInfoSlim info)
        {
            this.ID = info.ID;
            this.Code = info.Code;
            this.Name = info.Name;
            this.ArticleType = info.ArticleType;
            this.BookCategory = info.BookCategory;
            this.IsCombo = info.IsCombo;
            this.IsExaminationBook = info.IsExaminationBook;
            this.IsSupplement = info.IsSupplement;
            this.MinStockThreshold = info.MinStockThreshold;
        }

        [DataMember]
        public long ID { get; set; }

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public ArticleType ArticleType { get; set; }

        /// <summary>
        /// Null when the class has no book category.
        /// </summary>
        [DataMember]
        public BookCategory? BookCategory { get; set; }

        [DataMember]
        public bool IsCombo { get; set; }

        [DataMember]
        public bool IsExaminationBook { get; set; }

        [DataMember]
        public bool IsSupplement { get; set; }

        [DataMember]
        public long? MinStockThreshold { get; set; }
    }
}
