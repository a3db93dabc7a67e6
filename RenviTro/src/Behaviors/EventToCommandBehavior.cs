/*
 * Turns a view event into a command call through reflection. When the behavior is attached, or
 * when EventName changes while attached, OnEvent is bound as a delegate of the event's own handler
 * type and added to the view. Detaching, or renaming the event, removes that delegate again. The
 * eventHandler field holds the one delegate currently added, so that exact instance can be removed
 * later. OnEvent passes the arguments through the optional converter and runs the command only
 * when CanExecute allows it.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace RenviTro.Behaviors
{
	/// <summary>
	/// Runs Command when the attached view raises the event named EventName. The command's
	/// parameter is the event arguments, passed through Converter when one is set (for example
	/// ItemTapped arguments turned into the tapped item). Bindings on the behavior resolve against
	/// the view's BindingContext (BehaviorBase).
	/// </summary>
	public class EventToCommandBehavior : BehaviorBase<View>
	{
		/// <summary>
		/// The delegate currently added to the view's event, kept because RemoveEventHandler needs
		/// the same instance; null while nothing is registered.
		/// </summary>
		Delegate eventHandler;

		/// <summary>
		/// Setting this while attached re-wires the event through OnEventNameChanged; before attach
		/// the value is only read in OnAttachedTo.
		/// </summary>
		public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null, propertyChanged: OnEventNameChanged);
		public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);
		public static readonly BindableProperty ConverterProperty = BindableProperty.Create(nameof(Converter), typeof(IValueConverter), typeof(EventToCommandBehavior), null);

		public string EventName
		{
			get { return (string)GetValue(EventNameProperty); }
			set { SetValue(EventNameProperty, value); }
		}

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public IValueConverter Converter
		{
			get { return (IValueConverter)GetValue(ConverterProperty); }
			set { SetValue(ConverterProperty, value); }
		}

		protected override void OnAttachedTo(View bindable)
		{
			base.OnAttachedTo(bindable);
			// RegisterEvent does nothing while AssociatedObject is null, so it runs after the base
			// call.
			RegisterEvent(EventName);
		}

		protected override void OnDetachingFrom(View bindable)
		{
			// The handler is removed before the base class handles the detach.
			DeregisterEvent(EventName);
			base.OnDetachingFrom(bindable);
		}

		void RegisterEvent(string name)
		{
			// An empty name, or a behavior with no view yet, registers nothing and raises no
			// error.
			if (string.IsNullOrWhiteSpace(name) || AssociatedObject == null)
			{
				return;
			}

			// The lookup uses the runtime type, so events of a View subclass such as
			// ListView.ItemTapped are found; an unknown name throws.
			EventInfo eventInfo = AssociatedObject.GetType().GetRuntimeEvent(name);
			if (eventInfo == null)
			{
				throw new ArgumentException(string.Format("EventToCommandBehavior: Can't register the '{0}' event.", EventName));
			}

			// OnEvent takes (object, object), so through parameter contravariance it can be bound
			// to a specific handler type such as EventHandler<ItemTappedEventArgs>, bound to this
			// instance.
			MethodInfo methodInfo = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
			eventHandler = methodInfo.CreateDelegate(eventInfo.EventHandlerType, this);
			eventInfo.AddEventHandler(AssociatedObject, eventHandler);
		}

		void DeregisterEvent(string name)
		{
			// Nothing is removed when nothing was registered, for example when the name was empty
			// at attach.
			if (string.IsNullOrWhiteSpace(name) || eventHandler == null || AssociatedObject == null)
			{
				return;
			}

			EventInfo eventInfo = AssociatedObject.GetType().GetRuntimeEvent(name);
			if (eventInfo == null)
			{
				throw new ArgumentException(string.Format("EventToCommandBehavior: Can't de-register the '{0}' event.", EventName));
			}

			eventInfo.RemoveEventHandler(AssociatedObject, eventHandler);
			// Cleared so that a second deregistration returns at the guard.
			eventHandler = null;
		}

		void OnEvent(object sender, object eventArgs)
		{
			if (Command == null)
			{
				return;
			}

			// The converter gets targetType object and no parameter or culture; with
			// ItemTappedEventToItemConverter, for example, the command receives the tapped item
			// instead of the arguments.
			object resolvedParameter = Converter != null
				? Converter.Convert(eventArgs, typeof(object), null, null)
				: eventArgs;

			if (Command.CanExecute(resolvedParameter))
			{
				Command.Execute(resolvedParameter);
			}
		}

		static void OnEventNameChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var behavior = (EventToCommandBehavior)bindable;
			// Before attach there is no handler to move; OnAttachedTo uses the name current at
			// that time.
			if (behavior.AssociatedObject == null)
			{
				return;
			}

			// The old name goes first: changing "ItemTapped" to "ItemSelected" removes the old
			// delegate before RegisterEvent overwrites eventHandler.
			behavior.DeregisterEvent((string)oldValue);
			behavior.RegisterEvent((string)newValue);
		}
	}
}
