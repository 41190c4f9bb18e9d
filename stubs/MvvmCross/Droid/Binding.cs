// Stand-in for MvvmCross data binding (fluent binding sets), its Android targets and the Color
// plugin. A binding sets its target from the source path now and again whenever any object along
// the path raises PropertyChanged for the next step (or for all properties); commands bind to
// clicks. Bindings only flow from the view model to the view.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Android.Views;
using Android.Widget;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Plugin.Color.Platforms.Android;
using MvvmCross.Views;
using MvvmCross.ViewModels;
using NativeColor = Android.Graphics.Color;

namespace MvvmCross.Platforms.Android.Binding
{
    /// <summary>
    /// The target names the Android binder knows besides plain properties.
    /// </summary>
    public static class MvxAndroidPropertyBinding
    {
        public const string View_Click = "Click";
        public const string View_BackgroundColor = "BackgroundColor";
        public const string TextView_Text = "Text";
        public const string TextView_TextColor = "TextColor";
    }
}

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    public static class MvxAndroidBindingContextHelpers
    {
        /// <summary>
        /// Inflates a layout for the fragment; with a view group the view is added to it.
        /// </summary>
        public static View BindingInflate(this MvvmCross.Platforms.Android.Views.Fragments.MvxFragment fragment, int resourceId, ViewGroup viewGroup)
            => LayoutInflater.From(fragment.Context).Inflate(resourceId, viewGroup);
    }
}

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext
    {
        object DataContext { get; set; }
        void RegisterBinding(IDisposable binding);
        void ClearAllBindings();
    }

    public class MvxBindingContext : IMvxBindingContext
    {
        private readonly List<IDisposable> _bindings = new List<IDisposable>();

        public object DataContext { get; set; }

        public void RegisterBinding(IDisposable binding) => _bindings.Add(binding);

        public void ClearAllBindings()
        {
            _bindings.ForEach(binding => binding.Dispose());
            _bindings.Clear();
        }
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TOwningTarget, TSource> CreateBindingSet<TOwningTarget, TSource>(this TOwningTarget self)
            where TOwningTarget : class, IMvxBindingContextOwner
            => new MvxFluentBindingDescriptionSet<TOwningTarget, TSource>(self);

        public static MvxFluentBindingDescriptionSet<IMvxView<TViewModel>, TViewModel> CreateBindingSet<TViewModel>(this IMvxView<TViewModel> self)
            where TViewModel : class, IMvxViewModel
            => new MvxFluentBindingDescriptionSet<IMvxView<TViewModel>, TViewModel>(self);
    }

    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> where TOwningTarget : class, IMvxBindingContextOwner
    {
        private readonly TOwningTarget _owner;
        private readonly List<MvxFluentBinding> _bindings = new List<MvxFluentBinding>();

        public MvxFluentBindingDescriptionSet(TOwningTarget owner) => _owner = owner;

        public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget) where TChildTarget : class
        {
            var description = new MvxFluentBindingDescription<TChildTarget, TSource>(childTarget);
            _bindings.Add(description.Binding);
            return description;
        }

        /// <summary>
        /// Binds to the owner's current data context (its view model).
        /// </summary>
        public void Apply()
        {
            foreach (var binding in _bindings)
            {
                // DataContext is read only when Apply runs, so a later change of it is not
                // followed, while MvvmCross's binding context rebinds to a new DataContext.
                binding.Start(_owner.BindingContext.DataContext);
                _owner.BindingContext.RegisterBinding(binding);
            }
        }
    }

    public class MvxFluentBindingDescription<TTarget, TSource> where TTarget : class
    {
        internal MvxFluentBindingDescription(TTarget target) => Binding = new MvxFluentBinding(target);

        internal MvxFluentBinding Binding { get; }

        /// <summary>
        /// A property (v => v.Text) or a named target (v => v.BindTextColor(), which returns the
        /// target's name).
        /// </summary>
        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetProperty)
        {
            var body = Unwrap(targetProperty.Body);
            Binding.TargetName = body is MemberExpression member ? member.Member.Name : (string)targetProperty.Compile()((TTarget)Binding.Target);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourcePropertyPath)
        {
            var path = new List<string>();
            var body = Unwrap(sourcePropertyPath.Body);
            Binding.SourceType = body.Type;
            for (var step = body as MemberExpression; step != null; step = step.Expression as MemberExpression)
                path.Insert(0, step.Member.Name);
            Binding.SourcePath = path.ToArray();
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(IMvxValueConverter converter, object converterParameter = null)
        {
            Binding.Converter = converter;
            Binding.ConverterParameter = converterParameter;
            return this;
        }

        /// <summary>
        /// Every binding here is one way.
        /// </summary>
        public MvxFluentBindingDescription<TTarget, TSource> OneWay() => this;

        private static Expression Unwrap(Expression expression)
            => expression is UnaryExpression { NodeType: ExpressionType.Convert } convert ? convert.Operand : expression;
    }

    internal class MvxFluentBinding : IDisposable
    {
        private readonly List<(INotifyPropertyChanged Source, PropertyChangedEventHandler Handler)> _subscriptions = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        private object _root;
        private Action _detachTarget;

        public MvxFluentBinding(object target) => Target = target;

        public object Target { get; }
        public string TargetName { get; set; }
        public string[] SourcePath { get; set; }
        public Type SourceType { get; set; }
        public IMvxValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }

        /// <summary>
        /// Without a target name, a command binds to Click and anything else to Text.
        /// </summary>
        public void Start(object root)
        {
            _root = root;
            // Here the default target depends on the source's type, while MvvmCross picks a
            // default per target view type, such as Text for a TextView.
            TargetName ??= typeof(ICommand).IsAssignableFrom(SourceType) ? MvxAndroidPropertyBinding.View_Click : MvxAndroidPropertyBinding.TextView_Text;
            if (TargetName == MvxAndroidPropertyBinding.View_Click)
            {
                var view = (View)Target;
                EventHandler click = (sender, e) =>
                {
                    // The view's Enabled state is left alone, while MvvmCross's click binding
                    // keeps Enabled in step with CanExecute and CanExecuteChanged.
                    if (SourceValue() is ICommand command && command.CanExecute(null))
                        command.Execute(null);
                };
                view.Click += click;
                _detachTarget = () => view.Click -= click;
                return;
            }
            Subscribe();
            UpdateTarget();
        }

        /// <summary>
        /// A step naming no property on its source throws here, while MvvmCross logs a binding
        /// warning and leaves the target unset.
        /// </summary>
        private object SourceValue() => SourcePath.Aggregate(_root, (source, name) => source?.GetType().GetProperty(name).GetValue(source));

        /// <summary>
        /// Listens to every object along the path; a change of any step walks the path again.
        /// </summary>
        private void Subscribe()
        {
            Unsubscribe();
            var source = _root;
            foreach (var name in SourcePath)
            {
                if (source == null)
                    break;
                if (source is INotifyPropertyChanged notifier)
                {
                    PropertyChangedEventHandler handler = (sender, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                        {
                            Subscribe();
                            UpdateTarget();
                        }
                    };
                    notifier.PropertyChanged += handler;
                    _subscriptions.Add((notifier, handler));
                }
                source = source.GetType().GetProperty(name).GetValue(source);
            }
        }

        private void Unsubscribe()
        {
            _subscriptions.ForEach(subscription => subscription.Source.PropertyChanged -= subscription.Handler);
            _subscriptions.Clear();
        }

        private void UpdateTarget()
        {
            var value = SourceValue();
            if (Converter != null)
                value = Converter.Convert(value, typeof(object), ConverterParameter, CultureInfo.CurrentUICulture);
            switch (TargetName)
            {
                case MvxAndroidPropertyBinding.View_BackgroundColor:
                    ((View)Target).SetBackgroundColor((NativeColor)value);
                    break;
                case MvxAndroidPropertyBinding.TextView_TextColor:
                    ((TextView)Target).SetTextColor((NativeColor)value);
                    break;
                default:
                    var property = Target.GetType().GetProperty(TargetName);
                    // Only string targets get a conversion (ToString), and any other type is set
                    // as is, while MvvmCross converts the value to the target property's type.
                    property.SetValue(Target, property.PropertyType == typeof(string) ? value?.ToString() : value);
                    break;
            }
        }

        public void Dispose()
        {
            Unsubscribe();
            _detachTarget?.Invoke();
        }
    }
}

namespace MvvmCross.Plugin.Color
{
    public class MvxNativeColorValueConverter : MvxValueConverter<System.Drawing.Color, NativeColor>
    {
        protected override NativeColor Convert(System.Drawing.Color value, Type targetType, object parameter, CultureInfo culture) => value.ToNativeColor();
    }
}

namespace MvvmCross.Plugin.Color.Platforms.Android
{
    public static class MvxColorExtensions
    {
        public static NativeColor ToNativeColor(this System.Drawing.Color color) => new NativeColor(color.R, color.G, color.B, color.A);
    }
}

namespace MvvmCross.Plugin.Color.Platforms.Android.Binding
{
    public static class MvxColorPropertyBindingExtensions
    {
        public static string BindTextColor(this TextView view) => MvxAndroidPropertyBinding.TextView_TextColor;

        public static string BindBackgroundColor(this View view) => MvxAndroidPropertyBinding.View_BackgroundColor;
    }
}
