/*
 * Runs the user's query search through the TeldaLia service and wraps each clarification it
 * returns in a TeldaLiaQuery. Changes of subject are ignored.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QRTypes;

namespace ObvoRio.ViewModels
{
    /// <summary>The user's Ask Taltevo queries, searched by ClarificationSearchCriteria.</summary>
    public class TeldaLiaSearchVM : SearchVM<ClarificationSearchCriteria, TeldaLiaQuery>
    {
        public TeldaLiaSearchVM() : base("My Queries", null, false, 40)
        {
        }

        /// <summary>
        /// The reply's Result must not be null, because Select would throw on it. Every search
        /// builds a new list of new wrappers.
        /// </summary>
        protected override async Task<IList<TeldaLiaQuery>> PerformSearch(ClarificationSearchCriteria criteria)
            => (await Services.TeldaLia.SearchClarifications(criteria)).Result.Select(c => new TeldaLiaQuery(c)).ToList();

        protected override void OnSubjectChanged(SubjectInfoViewModel subject)
        {
        }
    }
}
