// Stands in for Prism's EventToCommandBehavior (Prism.Behaviors), written from the app's XAML.
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    /// <summary>
    /// Runs <see cref="Command"/> when the attached view raises the event named <see cref="EventName"/>,
    /// with the event arguments passed through <see cref="EventArgsConverter"/> as the command parameter.
    /// Takes the view's BindingContext, so <c>Command</c> can be bound.
    /// </summary>
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty EventArgsConverterProperty =
            BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        private VisualElement _associatedObject;
        private EventInfo _eventInfo;
        private Delegate _handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public IValueConverter EventArgsConverter
        {
            get => (IValueConverter)GetValue(EventArgsConverterProperty);
            set => SetValue(EventArgsConverterProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _associatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;

            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"EventToCommandBehavior: Can't find any event named '{EventName}' on attached type");
            var invoke = GetType().GetTypeInfo().GetDeclaredMethod(nameof(OnEventRaised));
            _handler = invoke.CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            if (_eventInfo != null && _handler != null)
                _eventInfo.RemoveEventHandler(bindable, _handler);
            _eventInfo = null;
            _handler = null;
            bindable.BindingContextChanged -= OnBindingContextChanged;
            BindingContext = null;
            _associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = _associatedObject.BindingContext;
        }

        private void OnEventRaised(object sender, EventArgs eventArgs)
        {
            var command = Command;
            if (command == null)
                return;

            object parameter = eventArgs;
            if (EventArgsConverter != null)
                parameter = EventArgsConverter.Convert(eventArgs, typeof(object), null, CultureInfo.CurrentUICulture);

            if (command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }
}
