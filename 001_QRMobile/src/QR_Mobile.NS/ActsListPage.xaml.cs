/*
 * A rules list page preset to one fixed rule type, with no subject view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ObvoRio.ViewModels;
using OMTypes;
using ObvoRio.Models;

namespace QRMobile.Views
{
    public class ActsListPage : RulesListPage
    {
        /// <summary>
        /// Casting null picks the base constructor overload that takes a SubjectInfoViewModel.
        /// </summary>
        public ActsListPage() : base(OMTypes.RuleType.Act1956_57_58_66, (SubjectInfoViewModel)null) { }
    }
}
