/*
 * Circulars and notifications list for one subject, titled with the subject name alone; subject
 * must not be null.
 */
using ObvoRio.ViewModels;
using OMTypes;

namespace QRMobile.Views
{
    public class RulesPage : EntityListPage
    {
        public RulesPage(SubjectInfoViewModel subject)
        {
            Subject = subject.Name;
            EType = EntityType.CircularNotification;
            Title = $"{subject.Name}";
        }
    }
}
