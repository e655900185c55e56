/*
 * Configures a list of acts for one subject, picked by the Entity string rather than by EType.
 */
using ObvoRio.ViewModels;
using OMTypes;

namespace QRMobile.Views
{
    public class ActsPage : EntityListPage
    {
        public ActsPage(SubjectInfoViewModel subject)
        {
            Entity = "Act";
            Title = $"{subject.Name}";
            Subject = subject.Name;
        }
    }
}
