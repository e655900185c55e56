/*
 * Case-law search screen model: PerformSearch sends the criteria to the OMS service's case-law
 * query and wraps each returned record in a CaseLawInfoViewModel, while OnSubjectChanged keeps
 * Criteria.SubjectID in step with the chosen subject.
 */
using QRModels.ViewModels;
using Taltevo.CommonTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ObvoRio.ViewModels
{
    public class CaseLawSearchVM : SearchVM<CaseLawSearchCriteria, CaseLawInfoViewModel>
    {
        public CaseLawSearchVM() : base("Case Laws", null, false, 40)
        {
        }

        public CaseLawSearchVM(IList<CaseLawInfoViewModel> items) : base("Case Laws", null, items != null, 40)
        {
            Items.AddRange(items);
        }

        protected override async Task<IList<CaseLawInfoViewModel>> PerformSearch(CaseLawSearchCriteria criteria)
        {
            try
            {
                return (await Services.OMS.GetCaseLawsForSubject(criteria)).Result.Select(r => new CaseLawInfoViewModel(r)).ToList();
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected override void OnSubjectChanged(SubjectInfoViewModel subject)
        {
            // A null subject clears the filter, leaving SubjectID null.
            Criteria.SubjectID = subject?.Model.ID;
        }
    }
}
