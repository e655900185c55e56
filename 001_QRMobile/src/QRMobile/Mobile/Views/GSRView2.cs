using OMTypes;
using QRMobile.ViewModels.Subject;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using Xamarin.Forms;

namespace QRMobile.Views
{
    /// <summary>
    /// GSR stands for "General Studies Revised. This class hardcodes to use GSR" in its Entity search criteria 
    /// </summary>
    public class GSRView2 : EntityListView2
    {
        /// <summary>
        /// Both subject and subject.Model must be non-null because both are dereferenced here.
        /// </summary>
        public GSRView2(SubjectInfoViewModel subject)
        {
            // IsGSR is fixed to true, so this view only searches GSR old-model questions for one
            // subject.
            Criteria = new OMSearchCriteria
            {
                Subject = subject.Name,
                IsGSR = true,
                SubjectID = subject.Model.ID
            };
            Subject = subject.Name;
            EType = EntityType.OldModelQuestion;
        }
    }
}
