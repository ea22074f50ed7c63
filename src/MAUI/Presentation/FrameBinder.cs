/*
 * Defines an attached "Frame" property that drives SolmeTix.FrameBinder. Setting it through XAML
 * or code binds the element to the new value and unbinds any previous one.
 */
using Microsoft.Maui.Controls;

namespace SolmeTix.MAUI.Presentation
{
    public static class FrameBinder
    {
        public static readonly BindableProperty FrameProperty = 
            BindableProperty.CreateAttached("Frame",
            typeof(object), typeof(Element), null,
            BindingMode.OneWay, null,
            OnFrameChanged);

        private static void OnFrameChanged(
            BindableObject target, object? oldValue, object? newValue)
        {
            // The frame actually bound is checked, not oldValue. For example, changing from A to B
            // finds A bound, unbinds A and then binds B, while a null new value only unbinds.
            var frame = SolmeTix.FrameBinder.GetBindedFrame(target);

            // Reference equality: reassigning the frame that is already bound does nothing.
            if (frame == newValue)
                return;

            if (frame != null) 
                SolmeTix.FrameBinder.Unbind(target);

            if (newValue != null) 
                SolmeTix.FrameBinder.Bind(target, newValue);
        }

        public static object? GetFrame(BindableObject target)
        {
            return target.GetValue(FrameProperty);
        }

        public static void SetFrame(BindableObject dependencyObject, object? value)
        {
            dependencyObject.SetValue(FrameProperty, value);
        }
    }
}
