/*
 * Reader's Forum search screen model: PerformSearch passes the criteria to the OMS service's forum
 * query and wraps each result in a ForumInfoViewModel, and OnSubjectChanged copies the chosen
 * subject's ID into the criteria.
 */
using QRModels.ViewModels;
using Taltevo.CommonTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ObvoRio.ViewModels
{
    public class RFSearchVM : SearchVM<ForumSearchCriteria, ForumInfoViewModel>
    {
        public RFSearchVM() : base("Reader's Forum", null, false, 40)
        {
        }

        /// <summary>
        /// The boolean given to the base constructor records whether items were supplied; null
        /// items are skipped rather than added.
        /// </summary>
        public RFSearchVM(IList<ForumInfoViewModel> items) : base("Reader's Forum", null, items != null, 40)
        {
            if (items != null)
            {
                Items.AddRange(items);
            }
        }
        protected override async Task<IList<ForumInfoViewModel>> PerformSearch(ForumSearchCriteria criteria)
        {
            try
            {
                return (await Services.OMS.GetReadersForumsForSubject(criteria)).Result.Select(r => new ForumInfoViewModel(r)).ToList();
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected override void OnSubjectChanged(SubjectInfoViewModel subject)
        {
            Criteria.SubjectID = subject?.Model.ID;
        }
    }
}
