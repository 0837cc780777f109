/*
 * Base class for Xamarin.Forms behaviors that keeps the element it is attached to in
 * AssociatedObject and copies that element's BindingContext onto the behavior. Bindings declared
 * on the behavior therefore resolve against the same context as the element. Attaching stores the
 * element and subscribes to its context changes, and detaching undoes both.
 */
using System;
using Xamarin.Forms;

namespace DalbeTro.Common.Behaviors
{
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject

    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;

            if (bindable.BindingContext != null)
            {
                BindingContext = bindable.BindingContext;
            }

            // Each later context change on the element is copied over by the override below.
            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            // Clearing both values stops the behavior from keeping the detached element or its
            // view model alive.
            AssociatedObject = null;
            BindingContext = null;
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (AssociatedObject != null)
            {
                BindingContext = AssociatedObject.BindingContext;
            }
        }
    }
}
