/*
 * Gives a numeric editor its bounds from a form field model: a missing minimum becomes 0, a
 * missing maximum becomes double.MaxValue, and the step is always 1.
 */
using QRModels.ViewModels;
using Telerik.XamarinForms.Common;

namespace QRMobile.Helpers
{
    public class NumericalRange : INumericalRange
    {
        private FormFieldViewModel FormField { get; set; }

        public NumericalRange(FormFieldViewModel model)
        {
            FormField = model;
        }
        public double Min { get => System.Convert.ToDouble(FormField.Model.MinValue ?? 0); }
        public double Max { get => System.Convert.ToDouble(FormField.Model.MaxValue ?? double.MaxValue); }
        public double Step { get => 1; }
    }
}
