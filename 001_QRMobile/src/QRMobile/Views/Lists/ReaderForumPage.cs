/*
 * Two Reader's Forum list pages: RFPage sets only the entity type, while RelatedRFPage shows a
 * given list of related forum queries.
 */
using ObvoRio.ViewModels;
using OMTypes;
using System.Collections.Generic;
using System.Linq;

namespace QRMobile.Views
{
    public class RFPage : EntityListPage
    {
        public RFPage()
        {
            EType = EntityType.ReadersForum;
            Title = "Reader's Forum";
        }
    }

    public class RelatedRFPage : EntityListPage
    {
        public RelatedRFPage(IList<ForumInfoViewModel> rfs)
        {
            // Each forum item is cast to IContent so it fits StaticList; a null list throws.
            StaticList = rfs.Select(o => (IContent)o).ToList();
            EType = EntityType.ReadersForum;
            Title = "Related Queries";
        }
    }
}
