using Microsoft.Extensions.DependencyInjection;
using QRMobile.Logic;
using QRUtilities.Repositories;
using Telerik.XamarinForms.PdfViewer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    /// <summary>
    /// Page for executing MCQ questions in a learn or quiz mode.
    /// </summary>
    public partial class MCQExecutionPage : ContentPageBase
    {
        /// <summary>
        /// Page mode.
        /// </summary>
        public enum Mode
        {
            /// <summary>
            /// Learn is 0, so it is the default for an unset Mode; reordering changes both values.
            /// </summary>
            Learn, Quiz
        }
    }
}
