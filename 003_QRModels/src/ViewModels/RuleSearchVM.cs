/*
 * Rule search screen model with continuous fetching turned on. PerformSearch fills in the rule
 * type and search text on the criteria, then queries the OMS service for the subject's rules. It
 * returns them ordered by Sort, wrapped as ActInfoViewModel or RuleInfoViewModel depending on
 * subject and rule type.
 */
using OMTypes;
using QRModels.ViewModels;
using Taltevo.CommonTypes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Utils;

namespace ObvoRio.ViewModels
{
    public class RuleSearchVM : SearchVM<RuleSearchCriteria, RuleInfoViewModel>
    {
        /// <summary>
        /// Read by PerformSearch on every search, so changing it affects the next fetch.
        /// </summary>
        public RuleType RuleType { get; set; } = RuleType.Act;

        public RuleSearchVM() : base("Rules", null, false, 40)
        {
            IsContinuousFetch = true;
        }

        public RuleSearchVM(IList<RuleInfoViewModel> items, RuleType rType = RuleType.Act) : base("Rules", null, items != null, 40)
        {
            IsContinuousFetch = true;

            RuleType = rType;

            Items.AddRange(items);
        }
        protected override async Task<IList<RuleInfoViewModel>> PerformSearch(RuleSearchCriteria criteria)
        {
            var result = new List<RuleInfoViewModel>();

            try
            {
                // Without a subject no query is sent and the result is empty.
                if (!criteria.SubjectID.HasValue)
                {
                    return result;
                }

                criteria.RuleType = RuleType.Enum2Description();

                // For subject 14 the Std rule type is swapped for SM before the query.
                if ((int?)criteria.SubjectID == 14 && criteria.RuleType == RuleType.Std.Enum2Description())
                {
                    criteria.RuleType = RuleType.SM.Enum2Description();
                }

                criteria.SearchText = criteria.Keyword;

                var rules = await Services.OMS.GetRulesForSubject(criteria);

                // Subject 14, SM and Std results become ActInfoViewModel items; anything else
                // stays RuleInfoViewModel.
                if ((int?)criteria.SubjectID == 14 || criteria.RuleType == RuleType.SM.Enum2Description() || criteria.RuleType == RuleType.Std.Enum2Description())
                {
                    return rules.Result.Select(r => new ActInfoViewModel(r)).OrderBy(r => r.Model.Sort).ToList<RuleInfoViewModel>();
                }

                return rules.Result.Select(r => new RuleInfoViewModel(r)).OrderBy(r => r.Model.Sort).ToList();
            }
            catch (System.Exception e)
            {
                // Failures are logged and an empty list is returned instead of rethrowing.
                QR.Instance.Logger.Error(e, e.ToString());
            }

            return result;
        }

        protected override void OnSubjectChanged(SubjectInfoViewModel subject)
        {
            Criteria.SubjectID = Subject?.Model.ID;
        }
    }
}
