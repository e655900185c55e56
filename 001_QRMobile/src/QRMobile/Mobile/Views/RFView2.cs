/*
 * Sets up an EntityListView2 that lists EntityType.ReadersForum entries for one subject, with
 * forum search criteria matching both the subject's name and its model ID.
 */
using OMTypes;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;

namespace QRMobile.Views
{
    public class RFView2 : EntityListView2
    {
        public RFView2(SubjectInfoViewModel subject)
        {
            this.Criteria = new ForumSearchCriteria
            {
                Subject = subject.Name,
                SubjectID = subject.Model.ID
            };
            this.Subject = subject.Name;
            this.EType = EntityType.ReadersForum;
        }
    }
}
