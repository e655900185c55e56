/*
 * Same entity type and Subject as RulesPage; only the title differs, gaining a " - Schedules"
 * suffix.
 */
using ObvoRio.ViewModels;
using OMTypes;

namespace QRMobile.Views
{
    public class SchedulesPage : EntityListPage
    {
        public SchedulesPage(SubjectInfoViewModel subject)
        {
            Subject = subject.Name;
            EType = EntityType.CircularNotification;
            Title = $"{subject.Name} - Schedules";
        }
    }
}
