/*
 * Shows a caller-supplied set of office memoranda to choose from, with search hidden and the busy
 * flag cleared at once.
 */
using ObvoRio.ViewModels;
using OMTypes;
using System.Collections.Generic;
using System.Linq;

namespace QRMobile.Views
{
    public class OMStaticListPage : EntityListPage
    {
        public OMStaticListPage(IList<OMInfoViewModel> oms)
        {
            // Each item is upcast to IContent; a null oms list throws here.
            StaticList = oms.Select(o => (IContent)o).ToList();
            EType = EntityType.OM;
            ShowSearch = false;
            IsBusy = false;
            Title = "Select OM";
        }
    }
}
