/*
 * Configures the shared entity list to show rules by setting the subject's name, the rule type and
 * the rule entity type.
 */
using Serilog;
using ObvoRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
	public class RulesView2 : EntityListView2
	{
		public RulesView2(SubjectInfoViewModel subject, OMTypes.RuleType ruleType)
		{
			Subject = subject.Name;
			RuleType = ruleType;
			EType = OMTypes.EntityType.Rule;
		}
	}
}
