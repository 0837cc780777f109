/*
 * Connects a view event to a command by reflection. When the behavior is attached, or when
 * EventName changes while attached, it finds the event on the view's runtime type and adds a
 * delegate built from OnEvent, keeping that delegate so it can be removed later. OnEvent can
 * debounce, and then runs the command with a null parameter if the command can execute. Attaching
 * registers and detaching deregisters under the current EventName, so the stored delegate always
 * belongs to the event it was added to.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DalbeTro.Common.Behaviors
{
    /// <summary>
    /// Runs Command when the attached view raises the event named by EventName. With
    /// IsEventThrottled, a burst of events (typing, for example) runs the command once, after
    /// ThrottleDelay has passed without another event.
    /// </summary>
    public class EventToCommandBehavior : BehaviorBase<View>
    {
        public static readonly TimeSpan ThrottleDelay = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// The single delegate currently added to the view; it is null when nothing is registered,
        /// and then DeregisterEvent does nothing.
        /// </summary>
        private Delegate _eventHandler;
        /// <summary>
        /// Counts events seen while throttled; after the delay, each waiting call compares its own
        /// number against this count.
        /// </summary>
        private int _eventCount;

        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null,
                propertyChanged: OnEventNameChanged);

        public string EventName
        {
            get => (string) GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);

        public ICommand Command
        {
            get => (ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public static readonly BindableProperty IsEventThrottledProperty =
            BindableProperty.Create(nameof(IsEventThrottled), typeof(bool), typeof(EventToCommandBehavior), false);

        public bool IsEventThrottled
        {
            get => (bool) GetValue(IsEventThrottledProperty);
            set => SetValue(IsEventThrottledProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            RegisterEvent(EventName);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            DeregisterEvent(EventName);
            base.OnDetachingFrom(bindable);
        }

        private static void OnEventNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (EventToCommandBehavior) bindable;
            // Before attaching there is no view to hook, so nothing happens here; OnAttachedTo
            // registers the name later.
            if (behavior.AssociatedObject == null)
                return;

            behavior.DeregisterEvent((string) oldValue);
            behavior.RegisterEvent((string) newValue);
        }

        private void RegisterEvent(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return;

            var eventInfo = AssociatedObject.GetType().GetRuntimeEvent(name);
            if (eventInfo == null)
                throw new ArgumentException($"{nameof(EventToCommandBehavior)}: can't find an event named '{name}'");

            var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            // OnEvent takes two object parameters, so through delegate variance it can stand in
            // for any handler type whose arguments are reference types.
            _eventHandler = method.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(AssociatedObject, _eventHandler);
        }

        private void DeregisterEvent(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || _eventHandler == null)
                return;

            var eventInfo = AssociatedObject.GetType().GetRuntimeEvent(name);
            eventInfo?.RemoveEventHandler(AssociatedObject, _eventHandler);
            _eventHandler = null;
        }

        private async void OnEvent(object sender, object eventArgs)
        {
            if (IsEventThrottled)
            {
                // Only the last event of a burst gets past the delay.
                var eventNumber = ++_eventCount;
                await Task.Delay(ThrottleDelay);
                // For example, events at 0, 200 and 400 ms get numbers 1, 2 and 3. The first two
                // wake at 500 and 700 ms, see 3 and return, so only the third runs the command, at
                // 900 ms.
                if (eventNumber != _eventCount)
                    return;
            }

            var command = Command;
            // The event arguments are not passed on; the command always gets null for both
            // CanExecute and Execute.
            if (command != null && command.CanExecute(null))
                command.Execute(null);
        }
    }
}
