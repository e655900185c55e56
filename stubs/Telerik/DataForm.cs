// Stand-in for Telerik UI for Xamarin (paid, not served): RadDataForm, which edits its Source object's properties and validates them by their attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.Common.DataAnnotations;
using Telerik.XamarinForms.Input.DataForm;
using Xamarin.Forms;
using DA = System.ComponentModel.DataAnnotations;

namespace Telerik.XamarinForms.Input.DataForm
{
    public enum CommitMode { Immediate, OnLostFocus, Manual }
    public enum ValidationMode { Immediate, OnLostFocus, Explicit }
    public enum EditorType { TextEditor, PasswordEditor, AutoCompleteEditor, TextArea, Select, RadioGroup, Toggle, Integer, Float, Date }

    /// <summary>What the data form knows of one property: header, placeholder, order, data source key, validator, range.</summary>
    public class EntityPropertyMetadata
    {
        public string Header { get; set; }
        public string PlaceholderText { get; set; }
        public string GroupName { get; set; }
        public int Position { get; set; } = -1;
        public object DataSourceKey { get; set; }
        public IPropertyValidator Validator { get; set; }
        public INumericalRange Range { get; set; }
    }

    /// <summary>One edited property: its pending value, and Commit to write it to the data item.</summary>
    public interface IEntityProperty : INotifyPropertyChanged
    {
        object DataItem { get; }
        string PropertyName { get; }
        Type PropertyType { get; }
        object PropertyValue { get; set; }
        object OriginalValue { get; }
        bool IsReadOnly { get; }
        EntityPropertyMetadata Metadata { get; }
        void Commit();
    }

    /// <summary>Gives the data form its properties instead of reading the Source's public properties.</summary>
    public abstract class PropertyMetadataProviderBase
    {
        public abstract List<IEntityProperty> EntityProperties { get; }
        public virtual void Initialize(object source) { }
    }

    /// <summary>Gives the choices for properties that have a data source key.</summary>
    public class PropertyDataSourceProvider
    {
        public virtual IList GetSourceForKey(object key) => null;
    }

    public class DataFormEditorStyle
    {
        public Background Background { get; set; }
        public Color HeaderForeground { get; set; }
        public Background PositiveFeedbackBackground { get; set; }
        public Background NegativeFeedbackBackground { get; set; }
        public Color NegativeFeedbackForeground { get; set; }
        public double Height { get; set; }
        public double HeaderFontSize { get; set; }
        public double FeedbackFontSize { get; set; }
    }

    public class DataFormGroupHeaderStyle
    {
        public Color Background { get; set; }
        public Color Foreground { get; set; }
        public Thickness Padding { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public double Height { get; set; }
    }

    public class DataFormGroupHeaderStyleSelector
    {
        public DataFormGroupHeaderStyle HeaderStyle { get; set; }
    }

    public class FormValidationCompletedEventArgs : EventArgs
    {
        public FormValidationCompletedEventArgs(bool isValid) { IsValid = isValid; }
        public bool IsValid { get; }
    }

    public class PropertyValidationCompletedEventArgs : EventArgs
    {
        public PropertyValidationCompletedEventArgs(string propertyName, bool isValid, string feedback) { PropertyName = propertyName; IsValid = isValid; Feedback = feedback; }
        public string PropertyName { get; }
        public bool IsValid { get; }
        public string Feedback { get; }
    }

    /// <summary>A public property of the Source, read and written by reflection, with metadata from its attributes.</summary>
    internal sealed class ReflectedProperty : IEntityProperty
    {
        readonly PropertyInfo info;
        object value;
        public ReflectedProperty(object item, PropertyInfo info)
        {
            DataItem = item; this.info = info;
            var d = info.GetCustomAttribute<DisplayOptionsAttribute>();
            var validators = info.GetCustomAttributes().OfType<IPropertyValidator>().ToList();
            Metadata = new EntityPropertyMetadata
            {
                Header = d?.Header ?? info.Name, PlaceholderText = d?.PlaceholderText, GroupName = d?.Group, Position = d?.Position ?? -1,
                DataSourceKey = info.GetCustomAttribute<DataSourceKeyAttribute>()?.Key,
                Validator = validators.Count == 0 ? null : validators.Count == 1 ? validators[0] : new AllValidator(validators),
            };
            value = OriginalValue;
        }
        public object DataItem { get; }
        public string PropertyName => info.Name;
        public Type PropertyType => info.PropertyType;
        public object OriginalValue => info.GetValue(DataItem);
        public object PropertyValue { get => value; set { this.value = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PropertyValue))); } }
        public bool IsReadOnly => !info.CanWrite || info.SetMethod?.IsPublic != true;
        public EntityPropertyMetadata Metadata { get; }
        public event PropertyChangedEventHandler PropertyChanged;
        public void Commit() { if (!IsReadOnly) info.SetValue(DataItem, value); }
        /// <summary>The System.ComponentModel.DataAnnotations attributes (Required, Compare, Range...), checked against the pending values.</summary>
        public IEnumerable<DA.ValidationAttribute> Annotations => info.GetCustomAttributes<DA.ValidationAttribute>();
        public PropertyInfo Info => info;
    }

    internal sealed class AllValidator : IPropertyValidator
    {
        readonly IList<IPropertyValidator> all;
        IPropertyValidator failed;
        public AllValidator(IList<IPropertyValidator> all) { this.all = all; }
        public string NegativeFeedback => failed?.NegativeFeedback;
        public string PositiveFeedback => all.Select(v => v.PositiveFeedback).FirstOrDefault(f => f != null);
        public bool Validate(object value) { failed = all.FirstOrDefault(v => !v.Validate(value)); return failed == null; }
    }
}

namespace Telerik.XamarinForms.Input
{
    /// <summary>
    /// Edits the public properties of Source (or a metadata provider's properties): one editor per property, named after it
    /// (an Entry to type into, a Switch for yes/no, a Picker for choices, a DatePicker for dates), with a header and a feedback line.
    /// Validation uses the validator attributes (and the DataAnnotations ones); valid values are committed as CommitMode says.
    /// </summary>
    public class RadDataForm : ContentView
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(object), typeof(RadDataForm), null, propertyChanged: (b, o, n) => ((RadDataForm)b).Reload());
        public static readonly BindableProperty CommitModeProperty = BindableProperty.Create(nameof(CommitMode), typeof(CommitMode), typeof(RadDataForm), CommitMode.Immediate);
        public static readonly BindableProperty ValidationModeProperty = BindableProperty.Create(nameof(ValidationMode), typeof(ValidationMode), typeof(RadDataForm), ValidationMode.Immediate);

        sealed class Field
        {
            public IEntityProperty Property;
            public View Editor;
            public Label Feedback;
            public bool IsValid = true;
            public bool Converted = true;
        }

        readonly List<Field> fields = new List<Field>();
        readonly Dictionary<string, EditorType> editors = new Dictionary<string, EditorType>();
        INotifyPropertyChanged watched;
        bool updating;

        public object Source { get => GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public CommitMode CommitMode { get => (CommitMode)GetValue(CommitModeProperty); set => SetValue(CommitModeProperty, value); }
        public ValidationMode ValidationMode { get => (ValidationMode)GetValue(ValidationModeProperty); set => SetValue(ValidationModeProperty, value); }
        public PropertyMetadataProviderBase MetadataProvider { get; set; }
        public PropertyDataSourceProvider PropertyDataSourceProvider { get; set; }
        /// <summary>
        /// EditorStyle and GroupHeaderStyle are only stored: nothing in this stub reads them, so
        /// editors and group headers keep the default look of plain Xamarin.Forms views, unlike
        /// Telerik's RadDataForm, which applies these styles to its editors and group headers.
        /// </summary>
        public DataFormEditorStyle EditorStyle { get; set; }
        public DataFormGroupHeaderStyle GroupHeaderStyle { get; set; }

        public event EventHandler<FormValidationCompletedEventArgs> FormValidationCompleted;
        public event EventHandler<PropertyValidationCompletedEventArgs> PropertyValidationCompleted;

        /// <summary>Uses the given editor for a property (takes effect when the editors are next built).</summary>
        public void RegisterEditor(string propertyName, EditorType editorType) { editors[propertyName] = editorType; if (Source != null) Reload(); }

        /// <summary>Builds the editors again from Source.</summary>
        public void Reload()
        {
            if (watched != null) watched.PropertyChanged -= SourcePropertyChanged;
            watched = null;
            fields.Clear();
            var source = Source;
            if (source == null) { Content = null; return; }
            IEnumerable<IEntityProperty> props;
            if (MetadataProvider != null) { MetadataProvider.Initialize(source); props = MetadataProvider.EntityProperties ?? new List<IEntityProperty>(); }
            else
            {
                props = source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.GetIndexParameters().Length == 0 && p.GetMethod?.IsPublic == true && p.GetCustomAttribute<IgnoreAttribute>() == null && Editable(p.PropertyType))
                    .GroupBy(p => p.Name).Select(g => g.OrderByDescending(p => Depth(p.DeclaringType)).First())
                    .Select(p => (IEntityProperty)new ReflectedProperty(source, p));
            }
            var ordered = props.Select((p, i) => (p, i)).OrderBy(x => x.p.Metadata?.Position >= 0 ? x.p.Metadata.Position : int.MaxValue).ThenBy(x => x.i).Select(x => x.p).ToList();
            var stack = new StackLayout();
            string group = null;
            foreach (var p in ordered)
            {
                var g = p.Metadata?.GroupName;
                if (g != null && g != group) stack.Children.Add(new Label { Text = "[" + g + "]" });
                group = g;
                var f = new Field { Property = p };
                var header = p.Metadata?.Header ?? p.PropertyName;
                stack.Children.Add(new Label { Text = header });
                f.Editor = MakeEditor(f, header);
                f.Editor.StyleId = p.PropertyName;
                f.Editor.IsEnabled = !p.IsReadOnly;
                stack.Children.Add(f.Editor);
                f.Feedback = new Label { IsVisible = false };
                stack.Children.Add(f.Feedback);
                fields.Add(f);
            }
            Content = stack;
            watched = source as INotifyPropertyChanged;
            if (watched != null) watched.PropertyChanged += SourcePropertyChanged;
        }

        static int Depth(Type t) { int n = 0; for (; t != null; t = t.BaseType) n++; return n; }

        static bool Editable(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t == typeof(string) || t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(TimeSpan) || t.IsEnum;
        }

        EditorType KindOf(IEntityProperty p)
        {
            if (editors.TryGetValue(p.PropertyName, out var e)) return e;
            var t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
            if (t == typeof(bool)) return EditorType.Toggle;
            if (t == typeof(DateTime)) return EditorType.Date;
            if (t.IsEnum || Choices(p) != null) return EditorType.Select;
            if (t == typeof(float) || t == typeof(double) || t == typeof(decimal)) return EditorType.Float;
            if (t.IsPrimitive) return EditorType.Integer;
            return EditorType.TextEditor;
        }

        IList Choices(IEntityProperty p)
        {
            var t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
            if (t.IsEnum) return Enum.GetValues(t);
            var key = p.Metadata?.DataSourceKey ?? (MetadataProvider != null ? p.PropertyName : null);
            return key == null ? null : PropertyDataSourceProvider?.GetSourceForKey(key);
        }

        View MakeEditor(Field f, string header)
        {
            var p = f.Property;
            switch (KindOf(p))
            {
                case EditorType.Toggle:
                    var sw = new Switch { IsToggled = p.PropertyValue is bool b && b };
                    sw.Toggled += (s, e) => Edited(f, e.Value);
                    return sw;
                case EditorType.Date:
                    var dp = new DatePicker { Date = p.PropertyValue is DateTime d ? d : DateTime.Today };
                    dp.DateSelected += (s, e) => Edited(f, e.NewDate);
                    return dp;
                case EditorType.Select:
                // A registered RadioGroup gets the same Picker as Select in this stub, and the
                // editor kinds not handled here (Integer, Float, TextArea, AutoCompleteEditor) all
                // fall through to a plain Entry, unlike Telerik, which has a separate editor for
                // each kind.
                case EditorType.RadioGroup:
                    var choices = Choices(p);
                    if (choices == null) break;
                    var pk = new Picker { Title = header, ItemsSource = choices.Cast<object>().ToList() };
                    pk.SelectedItem = pk.ItemsSource.Cast<object>().FirstOrDefault(c => Equals(c, p.PropertyValue) || Equals(c?.ToString(), p.PropertyValue?.ToString()));
                    pk.SelectedIndexChanged += (s, e) => Edited(f, pk.SelectedItem);
                    return pk;
            }
            var en = new Entry
            {
                Placeholder = p.Metadata?.PlaceholderText ?? header,
                Text = Format(p.PropertyValue),
                IsPassword = editors.TryGetValue(p.PropertyName, out var k) && k == EditorType.PasswordEditor,
            };
            en.TextChanged += (s, e) => Edited(f, e.NewTextValue);
            return en;
        }

        static string Format(object v) => v is IFormattable fm ? fm.ToString(null, CultureInfo.CurrentCulture) : v?.ToString();

        /// <summary>A value typed or picked in an editor: converted, validated (unless explicit) and committed (unless manual).</summary>
        void Edited(Field f, object raw)
        {
            if (updating) return;
            f.Converted = TryConvert(raw, f.Property.PropertyType, out var value);
            if (f.Converted) f.Property.PropertyValue = value;
            // OnLostFocus, in either CommitMode or ValidationMode, behaves like Immediate here, so
            // a value is checked and committed on every keystroke or pick, unlike Telerik, which
            // waits until the editor loses focus.
            if (ValidationMode != ValidationMode.Explicit)
            {
                Validate(f);
                if (f.IsValid && CommitMode != CommitMode.Manual) Commit(f);
            }
            else if (f.Converted && CommitMode != CommitMode.Manual) Commit(f);
        }

        static bool TryConvert(object raw, Type type, out object value)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            value = raw;
            if (raw == null || t.IsInstanceOfType(raw)) return true;
            var s = raw.ToString();
            if (string.IsNullOrWhiteSpace(s) && t != typeof(string)) { value = t == type && t.IsValueType ? Activator.CreateInstance(t) : null; return true; }
            try
            {
                value = t.IsEnum ? Enum.Parse(t, s, true) : t == typeof(DateTime) ? DateTime.Parse(s, CultureInfo.CurrentCulture) : t == typeof(TimeSpan) ? TimeSpan.Parse(s, CultureInfo.CurrentCulture)
                    : Convert.ChangeType(s, t, CultureInfo.CurrentCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException) { return false; }
        }

        bool Validate(Field f)
        {
            var p = f.Property;
            string feedback = null;
            if (!f.Converted) feedback = "The value is not valid.";
            else
            {
                var v = p.PropertyValue;
                var validator = p.Metadata?.Validator;
                if (validator != null && !validator.Validate(v)) feedback = validator.NegativeFeedback ?? "The value is not valid.";
                var range = p.Metadata?.Range;
                if (feedback == null && range != null && v != null)
                {
                    try { var d = Convert.ToDouble(v, CultureInfo.InvariantCulture); if (d < range.Min || d > range.Max) feedback = $"The value must be between {range.Min} and {range.Max}."; }
                    catch (Exception e) when (e is FormatException || e is InvalidCastException) { feedback = "The value is not a number."; }
                }
                if (feedback == null && p is ReflectedProperty rp) feedback = Annotations(rp);
            }
            f.IsValid = feedback == null;
            f.Feedback.Text = feedback;
            f.Feedback.IsVisible = feedback != null;
            PropertyValidationCompleted?.Invoke(this, new PropertyValidationCompletedEventArgs(p.PropertyName, f.IsValid, feedback));
            return f.IsValid;
        }

        /// <summary>DataAnnotations checks against the form's pending values (so Compare sees the other field as typed).</summary>
        string Annotations(ReflectedProperty rp)
        {
            var pending = fields.Select(x => x.Property).OfType<ReflectedProperty>().ToDictionary(x => x.PropertyName, x => x.PropertyValue);
            foreach (var a in rp.Annotations)
            {
                var ctx = new DA.ValidationContext(rp.DataItem) { MemberName = rp.PropertyName, DisplayName = rp.Metadata.Header ?? rp.PropertyName };
                DA.ValidationResult result;
                if (a is DA.CompareAttribute c)
                {
                    pending.TryGetValue(c.OtherProperty, out var other);
                    if (!pending.ContainsKey(c.OtherProperty)) other = rp.DataItem.GetType().GetProperty(c.OtherProperty)?.GetValue(rp.DataItem);
                    result = Equals(rp.PropertyValue, other) ? DA.ValidationResult.Success : new DA.ValidationResult(string.Format(CultureInfo.CurrentCulture, c.ErrorMessage ?? "{0} and {1} do not match.", ctx.DisplayName, OtherHeader(c.OtherProperty)));
                }
                else result = a.GetValidationResult(rp.PropertyValue, ctx);
                if (result != DA.ValidationResult.Success) return result.ErrorMessage;
            }
            return null;
        }

        string OtherHeader(string name) => fields.FirstOrDefault(x => x.Property.PropertyName == name)?.Property.Metadata?.Header ?? name;

        void Commit(Field f)
        {
            updating = true;
            try { f.Property.Commit(); } finally { updating = false; }
        }

        /// <summary>Validates every property; raises PropertyValidationCompleted for each and FormValidationCompleted once.</summary>
        public void ValidateAll()
        {
            bool all = true;
            foreach (var f in fields.ToList()) all &= Validate(f);
            FormValidationCompleted?.Invoke(this, new FormValidationCompletedEventArgs(all));
        }

        /// <summary>Validates every property and commits the valid ones.</summary>
        public void CommitAll()
        {
            bool all = true;
            foreach (var f in fields.ToList()) { var ok = Validate(f); all &= ok; if (ok) Commit(f); }
            FormValidationCompleted?.Invoke(this, new FormValidationCompletedEventArgs(all));
        }

        void SourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (updating) return;
            var f = fields.FirstOrDefault(x => x.Property.PropertyName == e.PropertyName);
            if (!(f?.Property is ReflectedProperty rp)) return;
            var v = rp.OriginalValue;
            rp.PropertyValue = v;
            updating = true;
            try
            {
                switch (f.Editor)
                {
                    case Entry en: en.Text = Format(v); break;
                    case Switch sw: sw.IsToggled = v is bool b && b; break;
                    case DatePicker dp when v is DateTime d: dp.Date = d; break;
                    case Picker pk: pk.SelectedItem = v; break;
                }
            }
            finally { updating = false; }
        }
    }
}
