using System;
using System.Linq.Expressions;
using System.Reflection;

using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace RenviTro.ViewModels {
	/// <summary>
	/// Contains destroyable and inpc implementations  
	/// </summary>
	public abstract class ExtendedBindableBase : BindableBase, IDestructible {
		/// <summary>
		/// Destroy instance
		/// </summary>
		public void Destroy() {
			// Destroy only forwards to Cleanup. Subclasses release resources by overriding
			// Cleanup, not Destroy.
			Cleanup();
		}

		/// <summary>
		/// Cleans up all resources used.
		/// </summary>
		public virtual void Cleanup( ) {
		}

		/// <summary>
		/// Method to set property value by object instance
		/// </summary>
		/// <typeparam name="TClass">Type of T</typeparam>
		/// <typeparam name="TProperty">Type of TProperty</typeparam>
		/// <param name="model">model to set</param>
		/// <param name="modelProperty">property name</param>
		/// <param name="input">property value</param>
		protected void SetPropertyValue<TClass, TProperty>(TClass model, Expression<Func<TClass, TProperty>> modelProperty, TProperty input) {
			// The expression body must be a direct property access such as m => m.Name. Any other
			// shape fails these casts with InvalidCastException.
			PropertyInfo propertyInfo = ( PropertyInfo ) ( ( MemberExpression ) modelProperty.Body ).Member;

			if ( !propertyInfo.Equals(input) ) {
				propertyInfo.SetValue(model, input);
			}
		}
	}
}
