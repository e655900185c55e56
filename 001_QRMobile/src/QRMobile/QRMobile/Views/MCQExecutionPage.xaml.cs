using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MCQExecutionPage : ContentPageBase
    {
		#region Instance Variables

		#endregion

		#region Instance Constructors

		#endregion
		
		#region Instance Properties

		#endregion
		
		#region Instance Helper Methods

		#endregion
		
		#region Partial Methods

		#endregion
		
		#region Event Handlers

		#endregion
		
		#region Instance Indexers

		#endregion
    }
}
