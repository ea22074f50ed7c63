using Microsoft.Maui.Controls;

namespace SolmeTix.MAUI.Presentation;

public static class FrameBinderMaui
{
    /// <summary>
    /// When value changed, this method will be called.
    /// This is a callback function.
    /// </summary>
    /// <param name="target">target DO</param>
    /// <param name="oldValue">old value</param>
    /// <param name="newValue">new value</param>
    private static void OnFrameChanged(BindableObject target, object oldValue, object newValue)
    {
        // Compares against what FrameBinder reports as bound, not oldValue, so a frame already
        // bound by other means is not bound twice.
        var old = SolmeTix.FrameBinder.GetBindedFrame(target);
        if (old == newValue)
        {
            return;
        }

        if (old != null)
        {
            // Unbinding first keeps the element hooked to at most one frame; setting null only
            // unbinds.
            SolmeTix.FrameBinder.Unbind(target);
        }

        if (newValue != null)
        {
            SolmeTix.FrameBinder.Bind(target, newValue);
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


	/// <summary>
	/// Changes run OnFrameChanged; the default is null.
	/// </summary>
	public static readonly BindableProperty FrameProperty =
			       BindableProperty.CreateAttached("Frame", typeof(object),
								     typeof(Element), default(object), BindingMode.OneWay,
								     null, OnFrameChanged);
}
