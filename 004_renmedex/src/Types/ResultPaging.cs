/*
 * Paging metadata, plus a generic wrapper that pairs one page of results with it. TotalPages is
 * computed and has no DataMember, so it is never serialized and is recomputed from the stored
 * counts.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Types
{
    [DataContract]
    [Serializable]
    public class PageInfo
    {
        [DataMember]
        public int? TotalItemsCount
        {
            get;
            set;
        }


        [DataMember]
        public int PageIndex
        {
            get;
            set;

        }


        [DataMember]
        public int FetchCount
        {
            get;
            set;


        }

        [DataMember]
        public int? ItemsPerPage
        {
            get;
            set;


        }



        /// <summary>
        /// Divides by ItemsPerPage when it is positive, otherwise by FetchCount, rounding up in
        /// decimal. For example, 95 items at 40 per page gives 3, and a null total gives 0. A zero
        /// divisor throws DivideByZeroException.
        /// </summary>
        public int TotalPages
        {
            get
            {
                int itemsPerPage = this.FetchCount;
                if (ItemsPerPage.HasValue)
                {
                    if (ItemsPerPage.Value > 0)
                        itemsPerPage = ItemsPerPage.Value;
                }
                return (int)Math.Ceiling((decimal)this.TotalItemsCount.GetValueOrDefault()/ itemsPerPage);

            }
        }



        /// <summary>
        /// Copies the four stored values; a null info throws NullReferenceException.
        /// </summary>
        public void SetInfo(PageInfo info)
        {
            this.FetchCount = info.FetchCount;
            this.PageIndex = info.PageIndex;
            this.TotalItemsCount = info.TotalItemsCount;
            this.ItemsPerPage = info.ItemsPerPage;
        }

        /// <summary>
        /// Resets the total to unknown and sets both page sizes to fetchCount. Its PageIndex
        /// default is 0, while the parameterless constructor starts at 1.
        /// </summary>
        public void Clear(int fetchCount = 40, int pageIndex = 0)
        {
            this.TotalItemsCount = null;
            this.PageIndex = pageIndex;
            this.FetchCount = fetchCount;
            this.ItemsPerPage = fetchCount;
        }

        public PageInfo() : this(1, 10) { }
        public PageInfo(int index, int count)
        {
            this.PageIndex = index;
            this.FetchCount = count;
            this.ItemsPerPage = count;
        }
    }

    [DataContract]
    public class SearchResult<T> where T : class
    {
        [DataMember]
        public IEnumerable<T> Result { get; set; }

        [DataMember]
        public PageInfo PagingData { get; set; }
    }
}
