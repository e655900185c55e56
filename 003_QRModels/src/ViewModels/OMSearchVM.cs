/*
 * Office memorandum search screen model: PerformSearch sends the criteria to the OMS service's
 * list query and wraps each result in an OMInfoViewModel.
 */
using QRModels.ViewModels;
using Taltevo.CommonTypes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ObvoRio.ViewModels
{
    public class OMSearchVM : SearchVM<OMSearchCriteria, OMInfoViewModel>
    {
        public OMSearchVM() : base("Office Memorandums", null, false, 40)
        {
        }

        /// <summary>
        /// Prefilled items are copied only when supplied, and a given criteria object replaces
        /// Criteria.
        /// </summary>
        public OMSearchVM(IEnumerable<OMInfoViewModel> items, OMSearchCriteria criteria = null) : base("Office Memorandums", null, items != null, 40)
        {
            if (items != null)
            {
                Items.AddRange(items);
            }

            if (criteria != null)
            {
                Criteria = criteria;
            }
        }

        protected override async Task<IList<OMInfoViewModel>> PerformSearch(OMSearchCriteria criteria)
        {
            return (await Services.OMS.GetOMListForSubject(criteria)).Result.Select(r => new OMInfoViewModel(r)).ToList();
        }

        protected override void OnSubjectChanged(SubjectInfoViewModel subject)
        {
            // A null subject clears the filter.
            Criteria.SubjectID = subject?.Model.ID;
        }
    }
}
