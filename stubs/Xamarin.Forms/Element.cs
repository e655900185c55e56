// Stand-in for Xamarin.Forms (the UI framework and its renderer, not rebuilt): the element tree, name scopes, resources, styles and triggers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class ElementEventArgs : EventArgs
    {
        public ElementEventArgs(Element element) { Element = element; }
        public Element Element { get; }
    }

    public abstract class Element : BindableObject
    {
        public static readonly BindableProperty AutomationIdProperty = BindableProperty.Create(nameof(AutomationId), typeof(string), typeof(Element));
        public static readonly BindableProperty ClassIdProperty = BindableProperty.Create(nameof(ClassId), typeof(string), typeof(Element));

        readonly List<Element> logicalChildren = new List<Element>();
        Element parent;
        internal NameScope NameScope;

        public Guid Id { get; } = Guid.NewGuid();
        public string StyleId { get; set; }
        public string AutomationId { get => (string)GetValue(AutomationIdProperty); set => SetValue(AutomationIdProperty, value); }
        public string ClassId { get => (string)GetValue(ClassIdProperty); set => SetValue(ClassIdProperty, value); }
        /// <summary>
        /// This is a plain list here: adding an effect does not attach it or set its Element.
        /// Xamarin.Forms attaches each added effect to this element.
        /// </summary>
        public IList<Effect> Effects { get; } = new List<Effect>();
        public event EventHandler<ElementEventArgs> ChildAdded;
        public event EventHandler<ElementEventArgs> ChildRemoved;

        public Element Parent
        {
            get => parent;
            set
            {
                if (parent == value) return;
                OnPropertyChanging(nameof(Parent));
                parent = value;
                if (value != null) SetInheritedBindingContext(this, value.BindingContext);
                OnParentSet();
                if (value != null) RefreshResources();
                OnPropertyChanged(nameof(Parent));
            }
        }

        /// <summary>The children in the tree (content, layout children, items shown).</summary>
        public IReadOnlyList<Element> LogicalChildren { get { lock (logicalChildren) return logicalChildren.ToList(); } }

        internal void AddLogicalChild(Element child)
        {
            if (child == null) return;
            lock (logicalChildren) { if (logicalChildren.Contains(child)) return; logicalChildren.Add(child); }
            child.Parent = this;
            OnChildAdded(child);
        }

        internal void RemoveLogicalChild(Element child)
        {
            if (child == null) return;
            bool removed;
            lock (logicalChildren) removed = logicalChildren.Remove(child);
            if (!removed) return;
            if (child.Parent == this) child.Parent = null;
            OnChildRemoved(child);
        }

        protected virtual void OnChildAdded(Element child) => ChildAdded?.Invoke(this, new ElementEventArgs(child));
        protected virtual void OnChildRemoved(Element child) => ChildRemoved?.Invoke(this, new ElementEventArgs(child));
        protected virtual void OnParentSet() { }

        protected override void OnBindingContextChanged()
        {
            foreach (var c in LogicalChildren) SetInheritedBindingContext(c, BindingContext);
            foreach (var o in ExtraInheritors()) SetInheritedBindingContext(o, BindingContext);
            base.OnBindingContextChanged();
        }

        /// <summary>Bindable objects that are not elements but take the binding context (gesture recognizers, toolbar items).</summary>
        internal virtual IEnumerable<BindableObject> ExtraInheritors() => Enumerable.Empty<BindableObject>();

        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e.NameScope != null && e.NameScope.TryGet(name, out var found)) return found;
            return null;
        }

        internal ResourceDictionary OwnResources => (this as VisualElement)?.ResourcesIfAny;

        internal bool TryFindResource(string key, out object value)
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e.OwnResources != null && e.OwnResources.TryGetValue(key, out value)) return true;
            var app = Application.Current;
            if (app != null && app.ResourcesIfAny != null && app.ResourcesIfAny.TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        public void SetDynamicResource(BindableProperty property, string key)
        {
            SetDynamicResourceKey(property, key);
            if (TryFindResource(key, out var v)) ApplyResourceValue(this, property, v);
        }

        internal static void ApplyResourceValue(BindableObject target, BindableProperty p, object v)
        {
            try { target.SetValueCore(p, v, false); } catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is InvalidCastException) { }
        }

        /// <summary>Re-reads the dynamic resources and the implicit style of this element and its subtree.</summary>
        internal void RefreshResources()
        {
            foreach (var kv in DynamicResourceKeys())
                if (TryFindResource(kv.Value, out var v)) ApplyResourceValue(this, kv.Key, v);
            (this as VisualElement)?.ApplyImplicitStyle();
            foreach (var c in LogicalChildren) c.RefreshResources();
        }
    }

    /// <summary>The names given by x:Name in one XAML file.</summary>
    public sealed class NameScope
    {
        readonly Dictionary<string, object> names = new Dictionary<string, object>();
        /// <summary>
        /// This stub overwrites an earlier entry when the same name is registered twice, whereas
        /// Xamarin.Forms throws an ArgumentException for a name already in the scope.
        /// </summary>
        public void RegisterName(string name, object scopedElement) => names[name] = scopedElement;
        public bool TryGet(string name, out object value) => names.TryGetValue(name, out value);
        public object FindByName(string name) => names.TryGetValue(name, out var v) ? v : null;
        public static void SetNameScope(Element element, NameScope scope) => element.NameScope = scope;
        public static NameScope GetNameScope(Element element) => element.NameScope;
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => element.FindByName(name) is T t ? t : default;
    }

    public class Effect
    {
        public string ResolveId { get; protected set; }
        public Element Element { get; internal set; }
        /// <summary>
        /// This stub always returns a plain Effect that only carries the given name, whether or not
        /// anything is registered under it; Xamarin.Forms looks the name up among the registered
        /// effects and returns a null effect when none matches.
        /// </summary>
        public static Effect Resolve(string name) => new Effect { ResolveId = name };
    }

    public class RoutingEffect : Effect
    {
        protected RoutingEffect(string effectId) { ResolveId = effectId; }
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1.0);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1.0);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1.0);
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(VisualElement), null,
            propertyChanged: (b, o, n) => ((VisualElement)b).OnStyleChanged((Style)o, (Style)n));
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create(nameof(InputTransparent), typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty IsFocusedProperty = BindableProperty.Create(nameof(IsFocused), typeof(bool), typeof(VisualElement), false);

        ResourceDictionary resources;
        bool explicitStyle, applyingImplicit;
        internal ResourceDictionary ResourcesIfAny => resources;

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public Brush Background { get; set; }
        public IVisual Visual { get; set; } = VisualMarker.Default;
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double MinimumWidthRequest { get; set; } = -1;
        public double MinimumHeightRequest { get; set; } = -1;
        public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
        public bool IsFocused => (bool)GetValue(IsFocusedProperty);
        public double Width { get; private set; } = -1;
        public double Height { get; private set; } = -1;
        public double TranslationX { get; set; }
        public double TranslationY { get; set; }
        public double Scale { get; set; } = 1;
        public double Rotation { get; set; }
        public Style Style { get => (Style)GetValue(StyleProperty); set { explicitStyle = !applyingImplicit; SetValue(StyleProperty, value); } }
        /// <summary>
        /// This stub never reads this list: ApplyImplicitStyle looks only for styles keyed by type
        /// name. Xamarin.Forms also applies the resource styles whose Class matches an entry here.
        /// </summary>
        public IList<string> StyleClass { get; set; }
        public IList<Behavior> Behaviors { get; }
        public IList<TriggerBase> Triggers { get; }
        public INavigation Navigation => (this as Page)?.NavigationProxy ?? FindPage()?.NavigationProxy;
        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;
        public event EventHandler SizeChanged;

        public VisualElement()
        {
            Behaviors = new AttachedCollection<Behavior>(b => b.AttachTo(this), b => b.DetachFrom(this));
            Triggers = new AttachedCollection<TriggerBase>(t => t.AttachTo(this), t => t.DetachFrom(this));
        }

        public ResourceDictionary Resources
        {
            get => resources ?? (resources = NewResources());
            set { resources = value; if (value != null) value.Changed += (s, e) => RefreshResources(); RefreshResources(); }
        }

        ResourceDictionary NewResources() { var r = new ResourceDictionary(); r.Changed += (s, e) => RefreshResources(); return r; }

        Page FindPage() { for (Element e = this; e != null; e = e.Parent) if (e is Page p) return p; return null; }

        /// <summary>
        /// This stub grants focus at once and always returns true, with no platform involved;
        /// Xamarin.Forms asks the platform renderer and returns whether focus was actually given.
        /// </summary>
        public bool Focus() { SetValueCore(IsFocusedProperty, true, true); Focused?.Invoke(this, new FocusEventArgs(this, true)); return true; }
        public void Unfocus() { SetValueCore(IsFocusedProperty, false, true); Unfocused?.Invoke(this, new FocusEventArgs(this, false)); }

        protected virtual void OnSizeAllocated(double width, double height) { }

        /// <summary>Asks for a new layout pass; the console host lays nothing out.</summary>
        protected virtual void InvalidateMeasure() { }
        internal void Allocate(double width, double height)
        {
            if (Width == width && Height == height) return;
            Width = width; Height = height;
            OnPropertyChanged(nameof(Width)); OnPropertyChanged(nameof(Height));
            OnSizeAllocated(width, height);
            SizeChanged?.Invoke(this, EventArgs.Empty);
        }

        void OnStyleChanged(Style old, Style style)
        {
            old?.UnApply(this);
            style?.Apply(this);
        }

        internal void ApplyImplicitStyle()
        {
            if (explicitStyle) return;
            for (var t = GetType(); t != null && t != typeof(BindableObject); t = t.BaseType)
            {
                if (TryFindResource(t.FullName, out var v) && v is Style s && (t == GetType() || s.ApplyToDerivedTypes))
                {
                    if (Style != s) { applyingImplicit = true; try { Style = s; } finally { applyingImplicit = false; } }
                    return;
                }
            }
        }
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    /// <summary>A list that calls back when items come and go (behaviors, triggers, gesture recognizers).</summary>
    public class AttachedCollection<T> : ObservableCollection<T>
    {
        readonly Action<T> attach, detach;
        public AttachedCollection(Action<T> attach, Action<T> detach) { this.attach = attach; this.detach = detach; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); attach?.Invoke(item); }
        protected override void RemoveItem(int index) { var item = this[index]; base.RemoveItem(index); detach?.Invoke(item); }
        protected override void ClearItems() { var items = this.ToList(); base.ClearItems(); foreach (var i in items) detach?.Invoke(i); }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);

        public View()
        {
            GestureRecognizers = new AttachedCollection<IGestureRecognizer>(g => { if (g is BindableObject b) SetInheritedBindingContext(b, BindingContext); if (g is GestureRecognizer gr) gr.Parent = this; }, null);
        }

        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public IList<IGestureRecognizer> GestureRecognizers { get; }

        internal override IEnumerable<BindableObject> ExtraInheritors() => GestureRecognizers.OfType<BindableObject>();
    }

    // ---------- behaviors and triggers ----------

    public abstract class Behavior : BindableObject
    {
        internal void AttachTo(BindableObject bindable) => OnAttachedTo(bindable);
        internal void DetachFrom(BindableObject bindable) => OnDetachingFrom(bindable);
        protected virtual void OnAttachedTo(BindableObject bindable) { }
        protected virtual void OnDetachingFrom(BindableObject bindable) { }
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        protected override void OnAttachedTo(BindableObject bindable) => OnAttachedTo((T)bindable);
        protected override void OnDetachingFrom(BindableObject bindable) => OnDetachingFrom((T)bindable);
        protected virtual void OnAttachedTo(T bindable) { }
        protected virtual void OnDetachingFrom(T bindable) { }
    }

    [ContentProperty(nameof(Value))]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
        public string TargetName { get; set; }

        internal void Apply(BindableObject target, bool force = false)
        {
            if (Property == null) return;
            if (!force && target.IsLocallySet(Property)) return; // local values win over style values
            ApplyValue(target);
            if (!force) target.MarkFromStyle(Property);
        }

        void ApplyValue(BindableObject target)
        {
            if (Value is BindingBase b) target.SetBinding(Property, b);
            else if (Value is DynamicResource d && target is Element e) e.SetDynamicResource(Property, d.Key);
            else Element.ApplyResourceValue(target, Property, Value);
        }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Style
    {
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public IList<TriggerBase> Triggers { get; } = new List<TriggerBase>();
        public Style BasedOn { get; set; }
        /// <summary>
        /// This stub never reads this key, so only BasedOn is applied as a base style;
        /// Xamarin.Forms resolves the base style as a dynamic resource under this key.
        /// </summary>
        public string BaseResourceKey { get; set; }
        public bool ApplyToDerivedTypes { get; set; }
        public bool CanCascade { get; set; }
        public string Class { get; set; }

        /// <summary>
        /// This stub applies the setters to any element without checking TargetType; Xamarin.Forms
        /// throws an InvalidOperationException when the element is not of the style's target type.
        /// </summary>
        internal void Apply(VisualElement target)
        {
            BasedOn?.Apply(target);
            foreach (var s in Setters) s.Apply(target);
            foreach (var t in Triggers) t.AttachTo(target);
        }

        /// <summary>
        /// This stub only detaches the style's triggers, so values set by the old style's setters
        /// stay on the element; Xamarin.Forms clears the values its setters applied when a style is
        /// removed.
        /// </summary>
        internal void UnApply(VisualElement target)
        {
            foreach (var t in Triggers) t.DetachFrom(target);
        }
    }

    public abstract class TriggerBase : BindableObject
    {
        internal TriggerBase(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public IList<TriggerAction> EnterActions { get; } = new List<TriggerAction>();
        public IList<TriggerAction> ExitActions { get; } = new List<TriggerAction>();
        public object Value { get; set; }
        readonly Dictionary<BindableObject, Dictionary<BindableProperty, object>> saved = new Dictionary<BindableObject, Dictionary<BindableProperty, object>>();

        internal abstract void AttachTo(BindableObject target);
        internal virtual void DetachFrom(BindableObject target) => SetActive(target, false);

        internal void Evaluate(BindableObject target, object current) => SetActive(target, Matches(current, Value));

        internal static bool Matches(object current, object expected)
        {
            if (expected is string s && current != null && !(current is string))
            {
                try { expected = ConvertTo(s, current.GetType()); } catch (Exception) { }
            }
            return Equals(current, expected) || (current != null && expected != null && current.ToString() == expected.ToString() && current.GetType().IsEnum);
        }

        internal void SetActive(BindableObject target, bool active)
        {
            lock (saved)
            {
                bool isActive = saved.ContainsKey(target);
                if (active == isActive) return;
                if (active)
                {
                    var old = new Dictionary<BindableProperty, object>();
                    foreach (var s in Setters.Where(x => x.Property != null)) old[s.Property] = target.GetValue(s.Property);
                    saved[target] = old;
                }
                else
                {
                    foreach (var kv in saved[target]) Element.ApplyResourceValue(target, kv.Key, kv.Value);
                    saved.Remove(target);
                }
            }
            if (active) foreach (var s in Setters) s.Apply(target, true);
            foreach (var a in active ? EnterActions : ExitActions) a.DoInvoke(target);
        }
    }

    public abstract class TriggerAction
    {
        protected TriggerAction(Type associatedType) { AssociatedType = associatedType; }
        public Type AssociatedType { get; }
        internal void DoInvoke(object sender) => Invoke(sender);
        protected abstract void Invoke(object sender);
    }

    public abstract class TriggerAction<T> : TriggerAction where T : BindableObject
    {
        protected TriggerAction() : base(typeof(T)) { }
        protected override void Invoke(object sender) => Invoke((T)sender);
        protected abstract void Invoke(T sender);
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Trigger : TriggerBase
    {
        public Trigger(Type targetType) : base(targetType) { }
        public BindableProperty Property { get; set; }
        readonly Dictionary<BindableObject, System.ComponentModel.PropertyChangedEventHandler> handlers = new Dictionary<BindableObject, System.ComponentModel.PropertyChangedEventHandler>();

        internal override void AttachTo(BindableObject target)
        {
            if (Property == null || handlers.ContainsKey(target)) return;
            System.ComponentModel.PropertyChangedEventHandler h = (s, e) => { if (e.PropertyName == Property.PropertyName) Evaluate(target, target.GetValue(Property)); };
            handlers[target] = h;
            target.PropertyChanged += h;
            Evaluate(target, target.GetValue(Property));
        }

        internal override void DetachFrom(BindableObject target)
        {
            if (handlers.TryGetValue(target, out var h)) { target.PropertyChanged -= h; handlers.Remove(target); }
            base.DetachFrom(target);
        }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class DataTrigger : TriggerBase
    {
        static readonly BindableProperty ValueProbe = BindableProperty.Create("TriggerValue", typeof(object), typeof(DataTrigger));
        public DataTrigger(Type targetType) : base(targetType) { }
        public BindingBase Binding { get; set; }

        internal override void AttachTo(BindableObject target)
        {
            if (Binding == null) return;
            target.AddExtraBinding(new BindingExpression(target, ValueProbe, Binding, v => Evaluate(target, v)));
        }
    }

    public abstract class Condition
    {
    }

    public sealed class BindingCondition : Condition
    {
        public BindingBase Binding { get; set; }
        public object Value { get; set; }
    }

    /// <summary>Applies its setters while every one of its binding conditions holds.</summary>
    [ContentProperty(nameof(Setters))]
    public sealed class MultiTrigger : TriggerBase
    {
        public MultiTrigger(Type targetType) : base(targetType) { }
        public IList<Condition> Conditions { get; } = new List<Condition>();

        internal override void AttachTo(BindableObject target)
        {
            var conditions = Conditions.OfType<BindingCondition>().ToList();
            var current = new object[conditions.Count];
            for (var i = 0; i < conditions.Count; i++)
            {
                var index = i;
                var probe = BindableProperty.Create("Condition" + i, typeof(object), typeof(MultiTrigger));
                target.AddExtraBinding(new BindingExpression(target, probe, conditions[i].Binding, v =>
                {
                    current[index] = v;
                    SetActive(target, conditions.Select((c, k) => Matches(current[k], c.Value)).All(m => m));
                }));
            }
        }
    }

    public sealed class EventTrigger : TriggerBase
    {
        public EventTrigger() : base(typeof(BindableObject)) { }
        public string Event { get; set; }
        public IList<TriggerAction> Actions => EnterActions;
        internal override void AttachTo(BindableObject target)
        {
            var ev = target.GetType().GetEvent(Event ?? "");
            if (ev == null) return;
            var invoke = typeof(EventTrigger).GetMethod(nameof(Fire), BindingFlags.NonPublic | BindingFlags.Instance);
            var handler = Delegate.CreateDelegate(ev.EventHandlerType, this, invoke, false);
            if (handler != null) ev.AddEventHandler(target, handler);
        }
        void Fire(object sender, EventArgs e) { foreach (var a in Actions) a.DoInvoke(sender); }
    }

    // ---------- visual states (kept, not animated) ----------

    public sealed class VisualState
    {
        public string Name { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public Type TargetType { get; set; }
    }

    [ContentProperty(nameof(States))]
    public sealed class VisualStateGroup
    {
        public string Name { get; set; }
        public IList<VisualState> States { get; } = new List<VisualState>();
        public Type TargetType { get; set; }
    }

    public class VisualStateGroupList : List<VisualStateGroup> { }

    public static class VisualStateManager
    {
        public static class CommonStates { public const string Normal = "Normal", Disabled = "Disabled", Focused = "Focused", Selected = "Selected"; }
        public static readonly BindableProperty VisualStateGroupsProperty = BindableProperty.CreateAttached("VisualStateGroups", typeof(IList<VisualStateGroup>), typeof(VisualElement), null,
            defaultValueCreator: b => new VisualStateGroupList());
        public static IList<VisualStateGroup> GetVisualStateGroups(VisualElement visualElement) => (IList<VisualStateGroup>)visualElement.GetValue(VisualStateGroupsProperty);
        public static void SetVisualStateGroups(VisualElement visualElement, IList<VisualStateGroup> value) => visualElement.SetValue(VisualStateGroupsProperty, value);
        /// <summary>
        /// This stub only applies the new state's setters, forcing them over local values, and
        /// never restores what an earlier state set; Xamarin.Forms undoes the setters of the
        /// group's current state before applying the new one.
        /// </summary>
        public static bool GoToState(VisualElement visualElement, string name)
        {
            var state = GetVisualStateGroups(visualElement)?.SelectMany(g => g.States).FirstOrDefault(s => s.Name == name);
            if (state == null) return false;
            foreach (var s in state.Setters) s.Apply(visualElement, true);
            return true;
        }
    }

    // ---------- resources ----------

    public class ResourceDictionary : IDictionary<string, object>
    {
        readonly Dictionary<string, object> own = new Dictionary<string, object>();
        readonly ObservableCollection<ResourceDictionary> merged = new ObservableCollection<ResourceDictionary>();
        internal event EventHandler Changed;

        public ResourceDictionary()
        {
            merged.CollectionChanged += (s, e) =>
            {
                foreach (ResourceDictionary d in e.NewItems ?? new ResourceDictionary[0]) d.Changed += Raise;
                foreach (ResourceDictionary d in e.OldItems ?? new ResourceDictionary[0]) d.Changed -= Raise;
                Raise(this, EventArgs.Empty);
            };
        }

        void Raise(object s, EventArgs e) => Changed?.Invoke(this, EventArgs.Empty);

        public ICollection<ResourceDictionary> MergedDictionaries => merged;
        Type mergedWith;
        /// <summary>A dictionary type whose instance is merged in (MergedWith="themes:LightTheme").</summary>
        public Type MergedWith
        {
            get => mergedWith;
            set { mergedWith = value; if (value != null) merged.Add((ResourceDictionary)Activator.CreateInstance(value)); }
        }
        public Uri Source { get; set; }

        public object this[string key]
        {
            get => TryGetValue(key, out var v) ? v : throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
            set { own[key] = value; Raise(this, EventArgs.Empty); }
        }

        public void Add(string key, object value) { own.Add(key, value); Raise(this, EventArgs.Empty); }
        public void Add(Style style) => Add(style.Class ?? style.TargetType.FullName, style);
        public void Add(ResourceDictionary mergedResourceDictionary) => merged.Add(mergedResourceDictionary);
        public bool TryGetValue(string key, out object value)
        {
            if (own.TryGetValue(key, out value)) return true;
            for (int i = merged.Count - 1; i >= 0; i--) if (merged[i].TryGetValue(key, out value)) return true;
            return false;
        }
        public bool ContainsKey(string key) => TryGetValue(key, out _);
        public bool Remove(string key) { var r = own.Remove(key); if (r) Raise(this, EventArgs.Empty); return r; }
        public void Clear() { own.Clear(); Raise(this, EventArgs.Empty); }
        public int Count => own.Count;
        public ICollection<string> Keys => own.Keys;
        public ICollection<object> Values => own.Values;
        public bool IsReadOnly => false;
        public void Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
        public bool Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)own).Contains(item);
        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)own).CopyTo(array, arrayIndex);
        public bool Remove(KeyValuePair<string, object> item) => Remove(item.Key);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => own.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Xamarin.Forms.Internals
{
    /// <summary>What the XAML compiler's output sets on a template: the function that makes its content.</summary>
    public interface IDataTemplate
    {
        Func<object> LoadTemplate { get; set; }
    }

    /// <summary>A setter value naming a dynamic resource key.</summary>
    public class DynamicResource
    {
        public DynamicResource(string key) { Key = key; }
        public string Key { get; }
    }
}
