/*
 * Exposes an attached bindable property whose change callback hands the element and its new value
 * to FrameBinder. Any frame already bound to the element is unbound first, and a null value only
 * unbinds. GetFrame and SetFrame read and write the property.
 */
using Microsoft.Maui.Controls;

namespace SolmeTix
{
	/// <description>
	/// Binder using Microsoft.Maui.Controls binding mechanism
	/// </description>
	public static class FrameBinderForms
	{
		public static readonly BindableProperty FrameProperty =
			BindableProperty.CreateAttached("Frame", typeof(object), typeof(Element), null,
				BindingMode.OneWay, null, OnFrameChanged);


		private static void OnFrameChanged(BindableObject target, object oldValue, object newValue)
		{
			var current = FrameBinder.GetBindedFrame(target);
			// Compares by reference with the frame FrameBinder already holds, so setting the same
			// frame again does not rebind.
			if (current == newValue)
			{
				return;
			}

			if (current != null)
			{
				FrameBinder.Unbind(target);
			}

			if (newValue != null)
			{
				FrameBinder.Bind(target, newValue);
			}
		}

		public static object GetFrame(BindableObject target)
		{
			return target.GetValue(FrameProperty);
		}

		public static void SetFrame(BindableObject dependencyObject, object value)
		{
			dependencyObject.SetValue(FrameProperty, value);
		}
	}
}
