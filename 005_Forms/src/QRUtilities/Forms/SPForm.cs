/*
 * Turns an XML form template into a list of FormField objects, evaluates the small expressions
 * carried in field attributes, and writes field values into an IFormDestination. Fields come
 * either from the template's field elements (GetField) or from the destination's own field list,
 * and each field's PropertyChanged is wired to ReEvalAttributes. When a field changes, every other
 * field whose expressions mention its "$(Name)" token re-evaluates its required, values, visible
 * and eval metadata, and OnMetadataChanged is raised on a background task. Evaluate is the shared
 * path: it turns a brace-wrapped expression into C#-like text and hands it to ExpressionEvaluator.
 * Saving flushes every field into the destination before asking the destination to save.
 */
using CodingSeb.ExpressionEvaluator;
using QRUtilities.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Threading.Tasks;
using System.Collections;

namespace Utilities
{
    public class SPForm
    {
        /// <summary>
        /// Parsed XML the form was built from; RefreshTemplate replaces it with one rebuilt from
        /// the current Fields.
        /// </summary>
        public XDocument Template { get; set; }
        /// <summary>
        /// Receives (field, changed property names) pairs from ReEvalAttributes; handlers are
        /// invoked on a thread-pool task, not on the thread that changed the field.
        /// </summary>
        public event Action<IList<(FormField field, IList<string> changes)>> OnMetadataChanged;

        public string Title { get; set; }
        public string Key { get; set; }

        public IReadOnlyCollection<FormField> Fields { get { return _fields; } }
        /// <summary>
        /// Backing list for Fields; SetFields swaps in a new list, AddField and RemoveField edit it
        /// in place.
        /// </summary>
        List<FormField> _fields = new List<FormField>();
        /// <summary>
        /// Text substitutions that Evaluate applies before field tokens. The operator aliases let
        /// template attributes express comparisons without raw angle brackets, which XML attribute
        /// text would otherwise need escaped. For example, "{$(Age) .gteq. 18}" becomes "{$(Age)
        /// &gt;=  18}" before the field value is substituted.
        /// </summary>
        private readonly Dictionary<string, string> Variables = new Dictionary<string, string>()
        {
            {".lt.",  " < " },
            {".lteq.",  " <= " },
            {".gt." ,  " > "},
            {".gteq.",  " >= "},
            {".eq.",  " == "},
            {".nteq.",  " != "},
            {"$(curDate)",   "System.DateTime.Now"},
            {"$(curDateUtc)",   "System.DateTime.UtcNow"},
            {"$(curTime)",   "System.DateTime.Now"},
            {"$(currentYear)",   "System.DateTime.Now.Year"},
            {"$(isNotEmpty)", "!System.String.IsNullOrEmpty" },
            {"$(isEmpty)", "System.String.IsNullOrEmpty" }
        };

        /// <summary>
        /// XML namespace of the fields container that GetField and the constructors look up, and of
        /// the field elements that ToXElement writes.
        /// </summary>
        static readonly XNamespace Ns = "http://www.zenmeto.com/forms/";


        /// <summary>
        /// Reads title and key from the root element, so a template missing either attribute fails
        /// with a null dereference. Each child of the namespaced fields element then becomes a
        /// FormField through GetField and is subscribed for change tracking.
        /// </summary>
        public SPForm(string xmlTemplate)
        {
            Template = XDocument.Parse(xmlTemplate);
            Title = Template.Root.Attribute("title").Value;
            Key = Template.Root.Attribute("key").Value;

            // Every child element is taken, whatever its element name; each one needs a name
            // attribute that GetField can match exactly once.
            IEnumerable<XElement> fields = Template.Root.Element(Ns + "fields").Elements().Select(f => f);

            var xxx = new List<FormField>();
            foreach (var f in fields)
            {
                var name = f.Attribute("name")?.Value;

                // Subscription comes after GetField, so the property setters run inside GetField's
                // initializer raise no re-evaluation.
                var ff = GetField(name);
                xxx.Add(ff);
                _fields.Add(ff);
                ff.PropertyChanged += Ff_PropertyChanged;
            }
        }


        /// <summary>
        /// Same as the template-only constructor, but it also checks the fields against the
        /// destination and throws on the first non-private field that the destination lacks.
        /// </summary>
        public SPForm(string xmlTemplate, IFormDestination formDestination)
        {
            Template = XDocument.Parse(xmlTemplate);
            Title = Template.Root.Attribute("title").Value;
            Key = Template.Root.Attribute("key").Value;

            IEnumerable<XElement> fields = Template.Root.Element(Ns + "fields").Elements().Select(f => f);

            var xxx = new List<FormField>();
            foreach (var f in fields)
            {
                var name = f.Attribute("name")?.Value;

                var ff = GetField(name);
                xxx.Add(ff);

                // Private fields are skipped by Flush, so they are the only ones allowed to exist
                // in the form alone.
                if (!ff.IsPrivate && !formDestination.HasField(name))
                    throw new Exception($"Form Field {name} does not exist in the the destination. Mark as Private?");
                _fields.Add(ff);
                ff.PropertyChanged += Ff_PropertyChanged;
            }
        }


        /// <summary>
        /// Builds a form from the destination's field list instead of a template. Each field starts
        /// as a required Text field, and its XML is appended to the template so that Template and
        /// Fields describe the same fields.
        /// </summary>
        public SPForm(string title, string key, IFormDestination formDestination)
        {
            this.Title = title;
            this.Key = key;

            // The embedded template must already carry title and key attributes and a namespaced
            // fields element; these are overwritten and filled here.
            var template = Resources.spformtemplate;

            Template = XDocument.Parse(template);
            Template.Root.Attribute("title").Value = title;
            Template.Root.Attribute("key").Value = key;

            var fields = Template.Root.Element(Ns + "fields");
            var xxx = new List<FormField>();
            foreach (var (fieldname, title1) in formDestination.Fields)
            {
                var ff = new FormField(fieldname, title1, this);
                fields.Add(ff.ToXElement());
                _fields.Add(ff);
                ff.PropertyChanged += Ff_PropertyChanged;
            }
        }

        /// <summary>
        /// Fires for Title, Name, ValidValuesExpression, MaxLength (on a real change) and Value
        /// (through SetValue), so any of these re-evaluates the fields that depend on the sender.
        /// </summary>
        private void Ff_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ReEvalAttributes(sender as FormField);
        }
        /// <summary>
        /// An expression is either brace-wrapped, as "{$(Age) .gt. 17}", or array shorthand
        /// starting with "[]" and ending with a brace, as "[]{\"A\", \"B\"}"; plain literals such
        /// as "true" are not.
        /// </summary>
        private bool IsExpression(string val)
        {
            if (string.IsNullOrEmpty(val)) return false;
            return ((val.StartsWith("{") && val.EndsWith("}")) || (val.StartsWith("[]") && val.EndsWith("}")));
        }

        /// <summary>
        /// Single throws when no field element, or more than one, carries the name. The type
        /// attribute is required and must match a FieldType member name exactly, or Enum.Parse
        /// throws.
        /// </summary>
        private FormField GetField(string fieldName)
        {
            var field = Template.Root.Element(Ns + "fields")
                                     .Elements()
                                     .Where(f => f.Attribute("name")?.Value == fieldName).Single();
            var title = field.Attribute("title");
            var values = field.Attribute("values");
            var maxLen = field.Attribute("max-length");
            var minValue = field.Attribute("min-value");
            var maxValue = field.Attribute("max-value");
            var type = (FieldType)Enum.Parse(typeof(FieldType), field.Attribute("type").Value);

            var req = field.Attribute("required");
            var isInt = field.Attribute("integer");
            var mask = field.Attribute("mask");
            var pattern = field.Attribute("pattern");
            var errorText = field.Attribute("error-text");
            var group = field.Attribute("group");
            var defaultValue = field.Attribute("default");
            var placeholder = field.Attribute("placeholder");
            var isPrivate = field.Attribute("private");
            var validationRule = field.Attribute("validation-rule");
            var eval = field.Attribute("eval");
            var npd = field.Attribute("null-value-display");
            var visible = field.Attribute("visible");
            var displayFormat = field.Attribute("format");

            // Required rule: when the attribute holds an expression, IsRequired starts false until
            // ReEvalMetadataAttributes evaluates it; when the attribute is absent the field is
            // required; otherwise its lower-cased text is parsed as a bool.
            var isRequired = req?.Value;
            var validValues = values?.Value;
            if (!IsExpression(validValues))
            {
                var list = values?.Value?.Trim().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(i => i.Trim()).ToList() ?? new List<string>();
            }
            // Visible rule: an expression or an unparsable or missing attribute gives true;
            // "false" parses, so b is false and the field starts hidden.
            var isVisiblestr = visible?.Value;
            bool b = true;

            // Defaults: max-length is 100, null-value-display is "-", and error text falls back to
            // a message built from group and title. Date min and max values are parsed as
            // dd-MM-yyyy and all other types as double, so a malformed number or date throws here.
            var ff = new FormField(this)
            {
                Title = title?.Value ?? string.Empty,
                IsRequired = (IsExpression(isRequired) ? false : (req == null || bool.Parse(req.Value.ToLower()))),
                IsRequiredExpression = isRequired,
                Name = field.Attribute("name").Value,
                FieldType = type,
                IsInteger = isInt != null && bool.Parse(isInt.Value),
                MaxLength = Convert.ToInt32(maxLen?.Value ?? "100"),
                ValidValuesExpression = validValues,
                MinValue = (minValue == null ? null : (type == FieldType.Date ? DateTime.ParseExact(minValue.Value, "dd-MM-yyyy", null) : (object)double.Parse(minValue.Value))),
                MaxValue = (maxValue != null ? (type == FieldType.Date ? DateTime.ParseExact(maxValue.Value, "dd-MM-yyyy", null) : (object)double.Parse(maxValue.Value)) : null),
                Mask = mask?.Value,
                Pattern = pattern?.Value,
                ValidationErrorText = (errorText != null ? errorText.Value : "Invalid value for field " + group?.Value + ":'" + title?.Value + "'"),
                Group = group?.Value,
                DefaultValueExpression = defaultValue?.Value,
                PlaceholderText = placeholder?.Value,
                IsPrivate = isPrivate != null && bool.Parse(isPrivate.Value),
                ValidationRule = validationRule?.Value,
                Eval = eval?.Value,
                NullValueDisplay = npd?.Value ?? "-",
                IsVisibleExpression = isVisiblestr,
                IsVisible = ((IsExpression(isVisiblestr) ? true : !bool.TryParse(visible?.Value, out b)) || b),
                DisplayFormat = displayFormat?.Value

            };
            return ff;
        }

        /// <summary>
        /// Replaces the field list with a copy of the given one. Removing the handler before adding
        /// it keeps a field that is already subscribed from being subscribed twice.
        /// </summary>
        public void SetFields(IList<FormField> fields)
        {
            _fields = new List<FormField>(fields);
            foreach (var f in _fields)
            {
                f.PropertyChanged -= Ff_PropertyChanged;
                f.PropertyChanged += Ff_PropertyChanged;
            }
        }

        /// <summary>
        /// Returns null when the name is taken. Added fields are private, so Flush never writes
        /// them to a destination.
        /// </summary>
        public FormField AddField(string name, string title, FieldType fType = FieldType.Text)
        {
            if (_fields.Any(f => f.Name == name)) return null;

            var ff = new FormField(name, title, this) { IsPrivate = true, FieldType = fType };
            _fields.Add(ff);
            ff.PropertyChanged += Ff_PropertyChanged;
            return ff;
        }

        /// <summary>
        /// SingleOrDefault throws if more than one field shares the name; an unknown name does
        /// nothing.
        /// </summary>
        public void RemoveField(string name)
        {
            var field = _fields.SingleOrDefault(f => f.Name == name);
            if (field != null)
                _fields.Remove(field);
        }
        /// <summary>
        /// Flushing every field comes first, so the destination holds the current values when it
        /// writes itself to the stream.
        /// </summary>
        public void SaveToDestination(IFormDestination destination, Stream outStream)
        {
            foreach (var ff in Fields)
                ff.Flush(destination);

            destination.Save(outStream);
        }

        /// <summary>
        /// Rebuilds the XML from the embedded template plus each field's ToXElement, so edits made
        /// through field properties can be saved as a template and read back by GetField.
        /// </summary>
        public XDocument RefreshTemplate()
        {
            var template = Resources.spformtemplate;

            Template = XDocument.Parse(template);
            Template.Root.Attribute("title").Value = Title;
            Template.Root.Attribute("key").Value = Key;

            var fields = Template.Root.Element(Ns + "fields");
            foreach (var ff in Fields)
                fields.Add(ff.ToXElement());

            return Template;
        }

        /// <summary>
        /// Same flush-then-save order as the stream overload, returning the destination's bytes
        /// instead.
        /// </summary>
        public byte[] SaveToDestination(IFormDestination destination)
        {
            foreach (var ff in Fields)
                ff.Flush(destination);

            return destination.Save();
        }

        /// <summary>
        /// Returns null for an unknown name and throws if the name appears more than once.
        /// </summary>
        public FormField this[string fieldName] { get { return Fields.SingleOrDefault(f => f.Name == fieldName); } }
        /// <summary>
        /// Numbering starts at 1, so default(FieldType) is not a named member.
        /// </summary>
        public enum FieldType
        {
            Boolean = 1,
            Text,
            Number,
            Integer,
            Double,
            Date,
            Time,
            Money,
            Phone,
            Mobile,
            Email,
            Percent,
            Year,
            Address,
            // Field types the pages name and the enum did not have
            Note,
            Decimal,
            DateAndTimeValue
        }
        public class FormField : INotifyPropertyChanged
        {
            string _title;
            string _name;
            /// <summary>
            /// Cache of converted valid values, filled by the ValidValues getter or replaced by
            /// ReEvalMetadataAttributes.
            /// </summary>
            IList<object> _validValues;
            string _validValuesExpression;
            public string Title
            {
                get { return _title; }
                set { _title = value; RaisePropertyChanged(); }
            }
            public string Name
            {
                get { return _name; }
                set { _name = value; RaisePropertyChanged(); }
            }

            public FieldType FieldType { get; set; }

            public event PropertyChangedEventHandler PropertyChanged;

            public string ValidValuesExpression
            {
                get { return _validValuesExpression; }
                set { _validValuesExpression = value; RaisePropertyChanged(); }
            }
            /// <summary>An evaluated valid-values expression as text values (a list or an array); null for plain text.</summary>
            static List<string> AsValueList(object evaluated) => evaluated is string ? null : (evaluated as IEnumerable)?.Cast<object>().Select(o => o?.ToString()).ToList();

            /// <summary>
            /// When no cache exists, an expression that evaluates to a list or array is converted
            /// item by item and cached. Otherwise the raw text is split on commas on every read
            /// without trimming, so "A, B" on a Text field yields "A" and " B".
            /// </summary>
            public IList<object> ValidValues
            {
                get
                {
                    if (_validValues == null && !string.IsNullOrEmpty(ValidValuesExpression))
                    {
                        var rx = AsValueList(Form.Evaluate(ValidValuesExpression).value);
                        if (rx != null)
                            _validValues = rx.Select(Convert).ToList();
                    }

                    return _validValues ?? (ValidValuesExpression?.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries)?.Select(v => Convert(v.ToString())).ToList() ?? new List<object>());
                }
            }
            int _maxLength;
            public int MaxLength
            {
                get { return _maxLength; }
                // PropertyChanged is raised only when the length really changes, so setting the
                // same value triggers no re-evaluation.
                set { if (_maxLength != value) { _maxLength = value; RaisePropertyChanged(); } }
            }
            /// <summary>
            /// DateTime for Date fields and double otherwise, as GetField parses them; ToXElement
            /// writes dates back as dd-MM-yyyy.
            /// </summary>
            public object MinValue { get; set; }
            public object MaxValue { get; set; }
            bool _isInteger;
            /// <summary>
            /// The Integer type always reports true and Double always reports false; every other
            /// type, Number included, uses the stored flag, which Flush uses to round Number
            /// values.
            /// </summary>
            public bool IsInteger
            {
                get { return FieldType == FieldType.Integer ? true : (FieldType == FieldType.Double ? false : _isInteger); }
                set { _isInteger = value; ; }
            }
            public bool IsPercent { get { return FieldType == FieldType.Percent; } }

            /// <summary>
            /// When set, ReEvalMetadataAttributes overwrites IsRequired with the evaluated result
            /// whenever it is a bool.
            /// </summary>
            public string IsRequiredExpression { get; set; }
            bool _isRequired = true;
            public bool IsRequired { get { return _isRequired; } set { if (value != _isRequired) { _isRequired = value; } } }
            /// <summary>
            /// A field with an Eval expression is computed: its Value getter recomputes it on every
            /// read.
            /// </summary>
            public bool IsReadOnly { get { return !string.IsNullOrEmpty(Eval); } }
            public string Mask { get; set; }
            public string Pattern { get; set; }
            public string ValidationErrorText { get; set; }

            public string DefaultValueExpression { get; set; }
            object _defaultValue;
            /// <summary>
            /// The expression is evaluated only while no default is cached. A non-null result is
            /// cached as text, and a null result on a numeric type becomes "0". Every read converts
            /// again, so a Number field with default "{1+1}" returns 2.0, and a plain "5" passes
            /// through Evaluate unchanged and returns 5.0.
            /// </summary>
            public object DefaultValue
            {
                get
                {
                    if (_defaultValue == null && DefaultValueExpression != null)
                    {
                        var expr = Form.Evaluate(DefaultValueExpression).value;
                        if (expr != null)
                            _defaultValue = expr?.ToString();
                        else
                        {
                            if (FieldType == FieldType.Double || FieldType == FieldType.Integer || FieldType == FieldType.Number)
                            {
                                _defaultValue = "0";
                            }
                        }
                    }

                    _defaultValue = Convert(_defaultValue?.ToString());
                    return _defaultValue;
                }
            }

            public string IsVisibleExpression { get; set; }
            bool _isVisible = true;
            /// <summary>
            /// With an expression, every read evaluates it and parses the result into _isVisible.
            /// Because bool.TryParse outputs false on failure, any non-null result that is not
            /// "true" or "false" hides the field. A null result keeps the last stored value, which
            /// is the only case where a value set through the setter survives.
            /// </summary>
            public bool IsVisible
            {
                get
                {
                    if (IsVisibleExpression != null)
                    {
                        var expr = Form.Evaluate(IsVisibleExpression).value;
                        if (expr != null)
                        {
                            bool.TryParse(expr.ToString(), out _isVisible);
                        }
                    }
                    return _isVisible;
                }
                set
                {
                    _isVisible = value;
                }
            }
            public int Order { get; set; }
            public string Group { get; set; }
            public string PlaceholderText { get; set; }
            public bool IsPrivate { get; set; }
            public string DisplayFormat { get; set; }
            public string ValidationRule { get; set; }
            public string Eval { get; set; }

            public string NullValueDisplay { get; set; } = "-";
            /// <summary>
            /// Integer maps to int?, Number and Double to double?, Date and Time to DateTime?, and
            /// Boolean to bool?; every other type is handled as string by Convert and Evaluate.
            /// </summary>
            public Type CLRType
            {
                get
                {
                    switch (FieldType)
                    {
                        case FieldType.Boolean: return typeof(bool?);
                        case FieldType.Number: return typeof(double?);
                        case FieldType.Double: return typeof(double?);
                        case FieldType.Integer: return typeof(int?);
                        case FieldType.Text: return typeof(string);
                        case FieldType.Date: return typeof(DateTime?);
                        case FieldType.Time: return typeof(DateTime?);
                        default: return typeof(string);
                    }
                }
            }

            /// <summary>
            /// Parses text into the field's CLR type with the current culture; empty or null text
            /// gives null, and text that does not parse throws, such as "abc" on a Number field.
            /// </summary>
            public object Convert(string value)
            {
                if (string.IsNullOrEmpty(value)) return null;
                if (CLRType == typeof(double?))
                    return double.Parse(value);
                else if (CLRType == typeof(int?))
                    return int.Parse(value);
                else if (CLRType == typeof(DateTime?))
                    return DateTime.Parse(value);
                else if (CLRType == typeof(bool?))
                    return bool.Parse(value);
                return value;
            }

            public bool IsNumber
            {
                get
                {
                    switch (FieldType)
                    {
                        case FieldType.Number:
                        case FieldType.Double:
                        case FieldType.Integer:
                            return true;
                        default:
                            return false;
                    }
                }
            }
            object _value;
            public object Value
            {
                // For Eval fields the stored value is replaced on every read. Otherwise a null
                // stored value falls back to DefaultValue, which is then kept, so later default
                // changes do not reach a field that has already been read.
                get
                {
                    if (!string.IsNullOrEmpty(Eval))
                    {
                        var val = Form.Evaluate(Eval).value;
                        _value = Convert(val?.ToString());
                    }

                    if (_value != null) return _value;
                    if (_value == null)
                    {
                        _value = DefaultValue;
                    }
                    return _value;
                }
                set
                {
                    // Setting goes through validation, so an invalid value throws and leaves the
                    // stored value unchanged.
                    SetValue(value);
                }
            }

            /// <summary>
            /// Owning form, used for all expression evaluation and for finding the fields that
            /// reference this one.
            /// </summary>
            SPForm Form { get; set; }

            /// <summary>
            /// Used for destination-derived and added fields: Text type and required. Name and
            /// Title raise PropertyChanged here, but nothing is subscribed yet.
            /// </summary>
            internal FormField(string fieldName, string fieldTitle, SPForm parentForm)
            {
                Form = parentForm;
                Name = fieldName;
                Title = fieldTitle;
                FieldType = SPForm.FieldType.Text;
                IsRequired = true;
            }
            internal FormField(SPForm parentForm)
            {
                Form = parentForm;
            }

            /// <summary>
            /// A null argument validates the current Value instead.
            /// </summary>
            public void Validate(object val)
            {
                _Validate(val ?? Value);
            }
            /// <summary>
            /// Only the validation rule is checked; anything other than a true bool, including the
            /// null that an empty rule evaluates to, throws with the field's error text.
            /// </summary>
            public void ValidateRule(object val)
            {
                bool r = false;

                var o = Form.Evaluate(ValidationRule, val ?? Value, CLRType).value;

                if (o is bool && (bool)o)
                    r = true;

                if (!r)
                    throw new Exception(ValidationErrorText);
            }
            /// <summary>
            /// Checks run in order: required, then pattern, then rule. The required failure throws
            /// ValidationException; the other two throw a plain Exception.
            /// </summary>
            private void _Validate(object value)
            {
                if (IsRequired && value == null)
                {
                    throw new ValidationException(ValidationErrorText);
                }

                if (value != null)
                {
                    var str = value.ToString();
                }
                // Regex.IsMatch succeeds on a match anywhere in the text, so a pattern must be
                // anchored to constrain the whole value; "\d+" accepts "a1".
                if (Pattern != null)
                {
                    if (!string.IsNullOrEmpty(value?.ToString()))
                    {
                        if (!Regex.IsMatch(value?.ToString(), Pattern))
                            throw new Exception(ValidationErrorText ?? "");
                    }
                }
                // A rule that mentions $(value) gets null back from Evaluate for a null or empty
                // value, so that value fails the rule.
                if (!string.IsNullOrEmpty(ValidationRule))
                {
                    var r = Form.Evaluate(ValidationRule, value, CLRType).value;

                    if (!(r is bool) || !((bool)r))
                        throw new Exception(ValidationErrorText);
                }
            }

            /// <summary>
            /// Validation runs before the assignment, so the stored value changes only when every
            /// check passes; the Value notification then re-evaluates fields that reference this
            /// one.
            /// </summary>
            public void SetValue(object value, bool raiseChangedEvent = true)
            {
                _Validate(value);
                _value = value;
                RaisePropertyChanged(nameof(Value));
            }

            /// <summary>
            /// Writes one display string per field. Private fields and fields missing from the
            /// destination are skipped, and a hidden field writes its cached default instead of its
            /// value.
            /// </summary>
            public void Flush(IFormDestination doc)
            {
                if (IsPrivate) return;

                var val = _value?.ToString();
                if (!IsVisible) val = _defaultValue?.ToString();
                // A Number value is rounded to a whole number when IsInteger is set and otherwise
                // printed with up to two decimals: 3.456 gives "3.46", or "3" with IsInteger.
                if (FieldType == FieldType.Number)
                {
                    double? dval = (double?)Convert(val);

                    if (dval != null)
                    {
                        val = IsInteger ? Math.Round(dval.Value).ToString("0") : dval?.ToString("0.##");
                    }
                }

                // Typed stored values override the text: an int prints plainly, a double with up
                // to two decimals, a date as day, abbreviated month and year, and a bool as "YES"
                // or "NO".
                switch (FieldType)
                {
                    case FieldType.Integer: if (_value is int) val = ((int)_value).ToString(); break;
                    case FieldType.Double: if (_value is double) val = ((double)_value).ToString("0.##"); break;
                    case FieldType.Date: if (_value is DateTime) val = ((DateTime)_value).ToString("dd-MMM-yyyy"); break;
                    case FieldType.Boolean: if (_value is bool) val = (bool)_value ? "YES" : "NO"; break;
                }
                if (!doc.HasField(Name)) return;
                // Hidden, empty or numerically zero values all print NullValueDisplay, so "0" and
                // "0.00" both become "-" by default. With DisplayFormat, the upper-cased text of
                // the stored value fills the format, not the text prepared above.
                if (this.IsVisible && !string.IsNullOrEmpty(val) && !(double.TryParse(val, out double numericVal) && numericVal == 0d))
                {
                    if (!string.IsNullOrEmpty(DisplayFormat))
                        val = string.Format(DisplayFormat, _value?.ToString().ToUpper());
                    else
                        val = val.ToUpper();
                }
                else val = NullValueDisplay;
                doc.SetValue(Name, val);
            }



            /// <summary>
            /// Writes the field in the attribute layout that GetField reads. Expressions are
            /// written in preference to evaluated values, attributes with empty text are dropped,
            /// and name, title, type and max-length are always present.
            /// </summary>
            public XElement ToXElement()
            {
                // IsRequired is written as "True" or "False"; GetField lower-cases the text before
                // parsing it, so the round trip holds.
                var attributes = new List<XAttribute>
                {
                    new XAttribute("values", string.IsNullOrEmpty(ValidValuesExpression) ? (ValidValues?.Any() != true ? string.Empty : ValidValues.Aggregate((a, b) => $"{a}, {b}")):ValidValuesExpression),
                    new XAttribute("required", string.IsNullOrEmpty(IsRequiredExpression) ? IsRequired.ToString() : IsRequiredExpression??"false"),
                    new XAttribute("visible",string.IsNullOrEmpty(IsVisibleExpression)?string.Empty:IsVisibleExpression),
                    new XAttribute("default", string.IsNullOrEmpty(DefaultValueExpression) ?string.Empty : DefaultValueExpression),
                    new XAttribute("integer", !IsInteger ? string.Empty : "true"),
                    new XAttribute("group",Group?.ToString()??string.Empty),
                    new XAttribute("placeholder",PlaceholderText==null?string.Empty:PlaceholderText),
                    new XAttribute("mask",Mask==null?string.Empty:Mask),
                    new XAttribute("error-text",ValidationErrorText ?? ("Invalid value for "+Name)),
                    new XAttribute("validation-rule",ValidationRule?.ToString()??string.Empty),
                    new XAttribute("eval",Eval?.ToString()??string.Empty),
                    new XAttribute("null-value-display",NullValueDisplay != null ? NullValueDisplay : string.Empty),
                    new XAttribute("min-value",(MinValue as DateTime?)?.ToString("dd-MM-yyyy") ?? MinValue?.ToString()??string.Empty),
                    new XAttribute("max-value",(MaxValue as DateTime?)?.ToString("dd-MM-yyyy") ?? MaxValue?.ToString()??string.Empty),
                    new XAttribute("format",DisplayFormat??string.Empty),
                    new XAttribute("private",!IsPrivate? string.Empty : "true"),
                };

                var field = new XElement(Ns + "field", new XAttribute("name", Name ??"No Name"), new XAttribute("title", Title ??"No Title"), new XAttribute("type", FieldType.ToString()??"Text"), attributes.Where(a=>!string.IsNullOrEmpty(a.Value)));

                field.Add(new XAttribute("max-length", MaxLength.ToString()));
                return field;
            }
            /// <summary>
            /// CallerMemberName fills in the calling property's name, which is how setters report
            /// themselves without naming it.
            /// </summary>
            private void RaisePropertyChanged([CallerMemberName]string propName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
            }
            IList<FormField> _references;
            /// <summary>
            /// Computed on the first call and reused afterwards. It lists the other fields whose
            /// required, values, default, visible or eval text contains this field's "$(Name)"
            /// token, each once because of the else-if chain. A field named Age is referenced by
            /// one whose visible attribute is "{$(Age) .gt. 17}".
            /// </summary>
            public IList<FormField> GetReferences()
            {
                if (_references != null) return _references;
                _references = new List<FormField>();
                foreach (var ff in Form.Fields.Except(new[] { this }))
                {
                    string token = "$(" + Name + ")";
                    if (ff.IsRequiredExpression != null && ff.IsRequiredExpression.Contains(token))
                        _references.Add(ff);
                    else if (ff.ValidValuesExpression != null && ff.ValidValuesExpression.Contains(token))
                        _references.Add(ff);
                    else if (ff.DefaultValueExpression != null && ff.DefaultValueExpression.Contains(token))
                        _references.Add(ff);
                    else if (ff.IsVisibleExpression != null && ff.IsVisibleExpression.Contains(token))
                        _references.Add(ff);
                    else if (ff.Eval != null && ff.Eval.Contains(token))
                        _references.Add(ff);
                }
                return _references;
            }
            /// <summary>
            /// Returns the names of the properties whose evaluated result differs, and is empty
            /// when nothing changed. IsRequired and ValidValues are updated here. Visibility is
            /// only reported, since the IsVisible getter evaluates it itself. Eval is always
            /// reported because its value is recomputed on read. Defaults are not re-evaluated.
            /// </summary>
            public IList<string> ReEvalMetadataAttributes()
            {
                var changes = new List<string>();
                if (!string.IsNullOrEmpty(IsRequiredExpression))
                {
                    var oldVal = (bool)IsRequired;
                    var r = Form.Evaluate(IsRequiredExpression, oldVal, typeof(bool)).value;
                    if (r is bool)
                    {
                        var newVal = (bool)r;
                        if (newVal != oldVal)
                        {
                            IsRequired = newVal;
                            changes.Add(nameof(IsRequired));
                        }
                    }
                }

                if (!string.IsNullOrEmpty(ValidValuesExpression))
                {
                    var oldVal = _validValues;
                    var newVal = AsValueList(Form.Evaluate(ValidValuesExpression, oldVal, typeof(List<string>)).value);
                    if (newVal != null)
                    {
                        // The two value lists are compared as sets of strings in both directions,
                        // so ["A","B"] against ["B","A"] counts as no change, while an added or
                        // removed item does.
                        if (_validValues == null || _validValues.Select(v => v?.ToString()).Except(newVal).Any() || newVal.Except(_validValues.Select(v => v?.ToString())).Any())
                        {
                            _validValues = newVal.Select(v => Convert(v)).ToList();
                            changes.Add(nameof(ValidValues));
                        }
                    }
                }
                if (!string.IsNullOrEmpty(IsVisibleExpression))
                {
                    var oldVal = (bool)_isVisible;
                    var r = Form.Evaluate(IsVisibleExpression, oldVal, typeof(bool)).value;
                    if (r is bool)
                    {
                        var newVal = (bool)r;
                        if (newVal != oldVal)
                        {
                            changes.Add(nameof(IsVisible));
                        }
                    }
                }
                if (!string.IsNullOrEmpty(Eval))
                {
                    changes.Add(nameof(Eval));
                }
                return changes;
            }
        }

        /// <summary>
        /// Re-evaluates only the direct dependents of the changed field, not fields that depend on
        /// those. Listeners are told about half a second later on a pool thread, while the same
        /// list is returned to the caller at once.
        /// </summary>
        IList<(FormField field, IList<string> changes)> ReEvalAttributes(FormField sourceField = null)
        {
            if (sourceField == null || !sourceField.GetReferences().Any())
                return new List<(FormField, IList<string>)>();

            var changedFields = new List<(FormField, IList<string>)>();
            foreach (var ff in sourceField.GetReferences())
            {
                var users = ff.ReEvalMetadataAttributes();
                if (users.Any()) changedFields.Add((ff, users));
            }

            if (changedFields.Any())
            {
                Task.Factory.StartNew(() =>
            {
                Task.Delay(500).Wait();

                OnMetadataChanged?.Invoke(changedFields);
            });
            }
            return changedFields;
        }

        /// <summary>
        /// Returns (result, error). Empty input gives (null, null), and plain text that is not
        /// brace-wrapped comes back unchanged with an empty error. Any exception is caught and
        /// returns the passed value with the exception message.
        /// </summary>
        public (object value, string error) Evaluate(string expression, object value = null, Type type = null)
        {
            // Renders a value as expression text: dates as a DateTime constructor call truncated
            // to seconds, strings quoted with backslashes and quotes escaped, and everything else
            // through ToString.
            string GetValueExpression(object val, Type x)
            {
                if (x == typeof(DateTime?))
                {
                    var dt = ((DateTime?)val).Value;
                    return $"new System.DateTime({dt.Year}, {dt.Month}, {dt.Day}, {dt.Hour}, {dt.Minute}, {dt.Second})";
                }
                else if (x == typeof(DateTime))
                {
                    var dt = (DateTime)val;
                    return $"new System.DateTime({dt.Year}, {dt.Month}, {dt.Day}, {dt.Hour}, {dt.Minute}, {dt.Second})";
                }
                else if (x == typeof(string)) return $"\"{val?.ToString().Replace("\\", "\\\\").Replace("\"", "\\\"")}\"";
                else return val?.ToString();
            }

            try
            {
                if (string.IsNullOrEmpty(expression)) return (null, null);
                // A $(value) expression with no value to substitute is not evaluated and yields
                // (null, null).
                if (expression.Contains("$(value)"))
                {
                    if (value == null || string.IsNullOrEmpty(value?.ToString())) return (null, null);
                }

                // Array shorthand "[]{\"A\"}" becomes "{new []{\"A\"}}", which then follows the
                // normal brace path.
                if (expression.StartsWith("[]"))
                {
                    expression = "new " + expression;
                    expression = "{" + expression + "}";
                }
                // "List(...)" is handled before the brace check, so it needs no braces of its own.
                if (expression.StartsWith("List"))
                {
                    return (ParseList(expression), null);
                }

                if (!expression.StartsWith("{") || !expression.EndsWith("}"))
                    return (expression, string.Empty);

                foreach (var kvp in Variables)
                {
                    expression = expression.Replace(kvp.Key, kvp.Value);
                }

                expression = expression.Replace("$(value)", GetValueExpression(value, type));

                // Each referenced field's current Value is substituted, and reading it may itself
                // evaluate that field's Eval or default expression.
                foreach (var ff in Fields)
                {
                    var token = "$(" + ff.Name + ")";
                    if (expression.Contains(token))
                        expression = expression.Replace("$(" + ff.Name + ")", GetValueExpression(ff.Value, ff.CLRType));
                }

                // Outer braces are stripped so the evaluator sees only the inner expression.
                expression = expression.Substring(1, expression.Length - 2);

                var res = Eval(expression);
                return (res, null);

            }
            catch (Exception ex)
            {
                return (value, ex.Message);
            }
        }
        /// <summary>
        /// A new evaluator is created on each call; adding the assembly that holds DateTime lets
        /// expressions name System.DateTime and System.String members.
        /// </summary>
        object Eval(string expression)
        {
            ExpressionEvaluator evaluator = new ExpressionEvaluator();
            evaluator.Assemblies.Add(Assembly.GetAssembly(typeof(DateTime)));

            var val = evaluator.Evaluate(expression);
            return val;
        }

        /// <summary>
        /// Takes the text between the first "(" and the last ")", splits it on semicolons and drops
        /// empty pieces. Each piece goes through Evaluate and is kept as text or null, so
        /// "List(A;{1+1})" gives ["A", "2"].
        /// </summary>
        private object ParseList(string expression)
        {
            var partIndex = expression.IndexOf("(");
            var args = expression.Substring(expression.IndexOf("(") + 1, expression.LastIndexOf(")") - partIndex - 1).Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(token => Evaluate(token).value?.ToString())
                .ToList();
            return args;
        }


    }
}
