// Stand-in for Telerik UI for Xamarin (paid, not served): common types and the data annotations that RadDataForm reads.
using System;
using System.Globalization;
using System.Net.Mail;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Common
{
    public enum SortOrder { Ascending, Descending }

    /// <summary>An observable collection of items (RadListView's item source type).</summary>
    public class ObservableItemCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
    }

    /// <summary>A fill for the data form's editor styles (visual only).</summary>
    public class Background
    {
        public Color Fill { get; set; }
        public Color Stroke { get; set; }
        public double StrokeWidth { get; set; }
    }

    public interface INumericalRange
    {
        double Min { get; }
        double Max { get; }
        double Step { get; }
    }

    /// <summary>Passes a colour on (the brush is only drawn by the renderer).</summary>
    public class ColorToRadBrushConverter : IValueConverter
    {
        /// <summary>
        /// Both directions hand back the value unchanged, so a binding gets the Color itself rather
        /// than the brush that Telerik's converter creates from it.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }
}

namespace Telerik.XamarinForms.Common.DataAnnotations
{
    /// <summary>Checks one property value for RadDataForm; NegativeFeedback tells what is wrong.</summary>
    public interface IPropertyValidator
    {
        string NegativeFeedback { get; }
        string PositiveFeedback { get; }
        bool Validate(object value);
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class IgnoreAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DisplayOptionsAttribute : Attribute
    {
        public string Header { get; set; }
        public string PlaceholderText { get; set; }
        public string Group { get; set; }
        public int Position { get; set; } = -1;
        public int ColumnPosition { get; set; }
        public int ColumnSpan { get; set; } = 1;
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DataSourceKeyAttribute : Attribute
    {
        public DataSourceKeyAttribute(object key) { Key = key; }
        public object Key { get; }
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public abstract class ValidatorBaseAttribute : Attribute, IPropertyValidator
    {
        protected ValidatorBaseAttribute(string negativeFeedback, string positiveFeedback) { NegativeFeedback = negativeFeedback; PositiveFeedback = positiveFeedback; }
        public string NegativeFeedback { get; set; }
        public string PositiveFeedback { get; set; }
        public bool Validate(object value) => IsValid(value);
        protected abstract bool IsValid(object value);
    }

    public sealed class NonEmptyValidatorAttribute : ValidatorBaseAttribute
    {
        public NonEmptyValidatorAttribute(string negativeFeedback = "This field is required.", string positiveFeedback = null) : base(negativeFeedback, positiveFeedback) { }
        protected override bool IsValid(object value) => value != null && !(value is string s && string.IsNullOrWhiteSpace(s));
    }

    public sealed class StringLengthValidatorAttribute : ValidatorBaseAttribute
    {
        public StringLengthValidatorAttribute(int minLength, int maxLength, string negativeFeedback = null, string positiveFeedback = null)
            : base(negativeFeedback ?? $"The length must be between {minLength} and {maxLength} characters.", positiveFeedback) { MinLength = minLength; MaxLength = maxLength; }
        public int MinLength { get; }
        public int MaxLength { get; }
        protected override bool IsValid(object value) { var n = (value as string ?? value?.ToString() ?? "").Length; return n >= MinLength && n <= MaxLength; }
    }

    public sealed class RegularExpressionValidatorAttribute : ValidatorBaseAttribute
    {
        public RegularExpressionValidatorAttribute(string pattern, string negativeFeedback = "The value is not in the expected format.", string positiveFeedback = null)
            : base(negativeFeedback, positiveFeedback) { Pattern = pattern; }
        public string Pattern { get; }
        protected override bool IsValid(object value) => Regex.IsMatch(value?.ToString() ?? "", Pattern);
    }

    public sealed class EmailValidatorAttribute : ValidatorBaseAttribute
    {
        public EmailValidatorAttribute(string negativeFeedback = "Please enter a valid email address.", string positiveFeedback = null) : base(negativeFeedback, positiveFeedback) { }
        protected override bool IsValid(object value)
        {
            var s = value?.ToString();
            if (string.IsNullOrWhiteSpace(s)) return false;
            try { return new MailAddress(s).Address == s.Trim() && s.Contains("."); } catch (FormatException) { return false; }
        }
    }
}
