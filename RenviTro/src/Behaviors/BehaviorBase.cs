/*
 * Records the element this behavior is attached to in AssociatedObject and keeps the behavior's
 * BindingContext equal to that element's, so bindings declared on the behavior resolve against the
 * element's data.
 */
using Xamarin.Forms;

namespace RenviTro.Behaviors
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
				// Copied only when already set; later changes arrive through the handler
				// subscribed below.
				this.BindingContext = bindable.BindingContext;
			}
			bindable.BindingContextChanged += OnBindingContextChanged;
		}

		protected override void OnDetachingFrom(T bindable)
		{
			base.OnDetachingFrom(bindable);
			bindable.BindingContextChanged -= OnBindingContextChanged;
			AssociatedObject = null;
		}

		void OnBindingContextChanged(object sender, System.EventArgs e)
		{
			OnBindingContextChanged();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			BindingContext = AssociatedObject.BindingContext;
		}
	}
}
