/*
 * Declares a cache contract that fetches and stores content streams by numeric id plus entity
 * type, and a search-criteria contract carrying paging and a keyword.
 */
namespace Types
{
	using System.Runtime.Serialization;
	using OMTypes = global::OMTypes;

	public interface IContentCache
	{
		System.IO.Stream GetContent(long id, OMTypes.EntityType e);

		void StoreContent(long id, OMTypes.EntityType e, System.IO.Stream str);
	}

	public interface ISearchCriteria
	{
		[DataMember]
		PageInfo PagingData { get; set; }

		[DataMember]
		PageInfo PageData { get; set; }

		[DataMember]
		string Keyword { get; set; }

		void SetPageInfo(PageInfo pageInfo);
	}
}
