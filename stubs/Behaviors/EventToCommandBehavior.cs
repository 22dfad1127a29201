// Stand-in for Behaviors.Forms' EventToCommandBehavior: runs Command with the event's args
// whenever the named event of the view it is attached to is raised.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Behaviors
{
	public class EventToCommandBehavior : Behavior<View>
	{
		public static readonly BindableProperty CommandProperty =
			BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

		View _view;
		EventInfo _eventInfo;
		Delegate _handler;

		public string EventName { get; set; }

		public ICommand Command
		{
			get => (ICommand)GetValue(CommandProperty);
			set => SetValue(CommandProperty, value);
		}

		protected override void OnAttachedTo(View view)
		{
			base.OnAttachedTo(view);
			_view = view;
			// A behavior does not inherit its view's BindingContext, so it follows it by hand.
			BindingContext = view.BindingContext;
			view.BindingContextChanged += onViewBindingContextChanged;
			_eventInfo = view.GetType().GetRuntimeEvent(EventName)
				?? throw new ArgumentException($"{view.GetType().Name} has no event {EventName}");
			_handler = Delegate.CreateDelegate(_eventInfo.EventHandlerType, this, GetType().GetTypeInfo().GetDeclaredMethod(nameof(onEvent)));
			_eventInfo.AddEventHandler(view, _handler);
		}

		protected override void OnDetachingFrom(View view)
		{
			_eventInfo.RemoveEventHandler(view, _handler);
			view.BindingContextChanged -= onViewBindingContextChanged;
			_view = null;
			base.OnDetachingFrom(view);
		}

		void onViewBindingContextChanged(object sender, EventArgs e) => BindingContext = _view.BindingContext;

		void onEvent(object sender, EventArgs eventArgs)
		{
			if (Command?.CanExecute(eventArgs) == true)
			{
				Command.Execute(eventArgs);
			}
		}
	}
}
