/*
 * Searches announcements through the OMS service and wraps each one in a view model for the shared
 * search screen. Changing the subject starts no extra work here.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Taltevo.CommonTypes.DataTypes;

namespace ObvoRio.ViewModels
{
    public class AnnouncementSearchVM : SearchVM<AnnouncementSearchCriteria, AnnouncementInfoViewModel>
    {
        public AnnouncementSearchVM() : base("Announcements", null, false, 20)
        {
        }

        protected override async Task<IList<AnnouncementInfoViewModel>> PerformSearch(AnnouncementSearchCriteria criteria)
            => (await Services.OMS.GetAnnouncements(criteria)).Result.Select(a => new AnnouncementInfoViewModel(a)).ToList();

        protected override void OnSubjectChanged(SubjectInfoViewModel subject)
        {
        }
    }
}
