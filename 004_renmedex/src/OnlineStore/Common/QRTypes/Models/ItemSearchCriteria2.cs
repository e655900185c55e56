/*
 * Data contracts passed between layers for item lookups. ItemSearchCriteria2 extends
 * KeywordSearchCriteria with item, final-goods, supplier and flag criteria, and it starts every
 * new instance on a default page. Most of its optional criteria are nullable, so an unset value
 * stays distinct from false or from an enum's default member. EnumItem pairs a description with a
 * value of any type. FeatureContext groups current-plan details with an ID and subject.
 */
using Taltevo.CommonTypes.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes
{
    [DataContract]
    [Serializable]
    public class ItemSearchCriteria2 : KeywordSearchCriteria
    {
        /// <summary>
        /// The constructor fills PagingData from the base type, so a new criteria object is never
        /// without paging. It starts on page index 1, fetches 30 rows per page, and has a total
        /// count of 0 until a query reports one.
        /// </summary>
        public ItemSearchCriteria2()
        {
            this.PagingData = new PageInfo { FetchCount = 30, PageIndex = 1, TotalItemsCount = 0 };
        }

        #region Item Info

        /// <summary>
        /// The Display names give UI labels only and have no effect on serialization.
        /// </summary>
        [DataMember]
        [Display(Name = "Item Code")]
        public string ItemCode { get; set; }

        /// <summary>
        /// Holds several codes beside the single ItemCode. Both are plain data here, and nothing in
        /// this class ties one to the other.
        /// </summary>
        [DataMember]
        [Display(Name = "Item Codes")]
        public IEnumerable<string> ItemCodes { get; set; }

        [DataMember]
        [Display(Name = "Item IDs")]
        public IList<long> ItemIDs { get; set; }

       
        [DataMember]
        [Display(Name = "Item Description")]
        public string ItemName { get; set; }

        [DataMember]
        [Display(Name = "Item Type")]
        public ItemType? ItemType { get; set; }

        /// <summary>
        /// The singular ItemType and ArticleType are nullable single values, and these lists hold
        /// several values. This class does not check whether both forms are set.
        /// </summary>
        [DataMember]
        [Display(Name = "Item Types")]
        public IList<ItemType> RequiredItemTypes { get; set; }

        [DataMember]
        [Display(Name = "Article Type")]
        public ArticleType? ArticleType { get; set; }

        [DataMember]
        [Display(Name = "Article Types")]
        public IList<ArticleType> RequiredArticleTypes { get; set; }

        [DataMember]
        [Display(Name = "Book Category")]
        public BookCategory? BookCategory { get; set; }

        [DataMember]
        [Display(Name = "Raw Material")]
        public RawMaterialType? RawMaterialType { get; set; }

        [DataMember]
        [Display(Name = "Stakeholder Type")]
        public CustomerType? CustType { get; set; }

        [DataMember]
        [Display(Name = "Item Size")]
        public ItemSize? Size { get; set; }

        [DataMember]
        [Display(Name = "Item Quality")]
        public ItemQuality? Quality { get; set; }

        /// <summary>
        /// Non-nullable, unlike the other enums here, so it always carries a value, the enum's
        /// default member when nothing is assigned.
        /// </summary>
        [DataMember]
        public ItemStockType ItemStockType { get; set; }

        [DataMember]
        public bool? IsSalable { get; set; }

        #region Final Goods

        [DataMember]
        [Display(Name = "FG Edition")]
        public string FGEdition { get; set; }

        [DataMember]
        [Display(Name = "Latest Edition")]
        public bool? LatestEditionOnly { get; set; }
        #endregion

        #endregion

        #region Supplier Info

        [DataMember]
        public string SupplierCode { get; set; }

        [DataMember]
        public string SupplierName { get; set; }
        #endregion

        #region Generic Items Flags

        [DataMember]
        public bool? IsCombo { get; set; }

        [DataMember]
        public bool? IsNewRelease { get; set; }

        [DataMember]
        public bool? IsToBeReleased { get; set; }

        [DataMember]
        public bool? IsOnlinePurchaseAvailable { get; set; }

        [DataMember]
        public bool? IsAvailableForPreorder { get; set; }
        #endregion

        #region Misc Flags

        [DataMember]
        public bool? IsExaminationBooks { get; set; }

        [DataMember]
        public bool? IsOffer { get; set; }
        #endregion

        #region eBooks
        [DataMember]
        public bool? CanSubscribe { get; set; }
        #endregion

        /// <summary>
        /// Plain bools, so these two always serialize as true or false, defaulting to false.
        /// </summary>
        [DataMember]
        public bool GetAllItems { get; set; }

        /// <summary>
        /// Affects the ItemCode criterion, but this class does not use it itself.
        /// </summary>
        [DataMember]
        public bool MatchEntireTextForItemCode { get; set; }
    }
    /// <summary>
    /// Has no DataContract attribute. Value is typed object, so it accepts any enum member or other
    /// value with its description.
    /// </summary>
    public class EnumItem
    {
        public string Description { get; set; }
        public object Value { get; set; }
    }
    /// <summary>
    /// Unlike ItemSearchCriteria2, this is not marked Serializable, so only the DataContract path
    /// applies.
    /// </summary>
    [DataContract]
    public class FeatureContext
    {
        #region current plan

        [DataMember]
        public string CurrentPlan { get; set; }

        [DataMember]
        public string Entity { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public long ID { get; set; }

        [DataMember]
        public long SubjectID { get; set; }

        [DataMember]
        public string SubjectName { get; set; }

        #endregion
    }
}
