/*
 * Searches books through the item search service and wraps each result in an ItemInfoViewModel.
 * One constructor sets the article types the search must match. The other is seeded with an
 * existing list of books instead of running a search.
 */
using HydraLib.ORM;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QRModels.ViewModels
{
    public class BookSearchVM
     : SearchVM<ItemSearchCriteria2, ItemInfoViewModel>
    {

        public IList<ArticleType> ATypes { get; set; } = new List<ArticleType>
        {
            ArticleType.Book,
            ArticleType.BookCombo
        };

        /// <summary>
        /// Property initializers run before this body, so ATypes already holds Book and BookCombo
        /// when aTypes is null.
        /// </summary>
        public BookSearchVM(ArticleType[] aTypes = null) : base("Brivetro's Books", null, false,40)
        {
            if (aTypes == null)
                Criteria.RequiredArticleTypes = ATypes;
            else
                Criteria.RequiredArticleTypes = aTypes;
        }

        /// <summary>
        /// The third base argument is true only when a book list was supplied.
        /// </summary>
        public BookSearchVM(IList<ItemInfoViewModel> books) : base("Brivetro's Books", null, books != null,40)
        {
            Items.AddRange(books);
        }


        protected override void OnSubjectChanged(SubjectInfoViewModel subject)
        {

        }

      

        protected override async Task<IList<ItemInfoViewModel>> PerformSearch(ItemSearchCriteria2 criteria)
        {
            // A blank Keyword leaves whatever keyword the criteria already held.
            if (!string.IsNullOrWhiteSpace(Keyword))
            {
                criteria.Keyword = Keyword;
            }

            // Awaits the service call and wraps each entry of its Result in a view model, so the
            // caller gets a list it owns.
            var b = from r in (await Services.Items.Search(criteria)).Result
                    select new ItemInfoViewModel(r);

            return b.ToList();
        }
    }
}
