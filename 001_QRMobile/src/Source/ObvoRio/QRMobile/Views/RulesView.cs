/*
 * Three list views are each configured from a subject: every constructor copies the subject's name
 * and sets an entity type on the inherited EntityListView. The GSR and RF views also build search
 * criteria from the subject's name and ID.
 */
using OMTypes;
using QRMobile.ViewModels;
using ObvoRio.ViewModels;
using Taltevo.Common.ViewModels;
using Taltevo.CommonTypes;
using Taltevo.Mobile.ViewModels;
using Taltevo.ObvoRio.ViewModels;

namespace QRMobile.Views
    {
    public class RulesView : EntityListView
        {
        /// <summary>
        /// Unlike the other two views, no Criteria is set here; the caller's rule type is stored
        /// instead.
        /// </summary>
        public RulesView(SubjectInfoViewModel subject, RuleType ruleType)
            {
            this.Subject = subject.Name;
            this.RuleType = ruleType;
            EType = EntityType.Rule;
            }
        }
    public class GSRView : EntityListView
        {
        public GSRView(SubjectInfoViewModel subject)
            {
            // Reading subject.Model.ID throws if Model is null, so the subject must carry a model.
            this.Criteria = new OMSearchCriteria() { Subject = subject.Name, IsGSR = true, SubjectID = subject.Model.ID};
            Subject = subject.Name;
            EType = EntityType.GSR;
            }
        }
    public class RFView : EntityListView
        {
        public RFView(SubjectInfoViewModel subject)
            {
            // Uses ForumSearchCriteria, which has no IsGSR flag, with the same subject name and
            // ID.
            this.Criteria = new ForumSearchCriteria() { Subject = subject.Name, SubjectID = subject.Model.ID};
            Subject = subject.Name;
            EType = EntityType.ReadersForum;
            }
        }
    }
