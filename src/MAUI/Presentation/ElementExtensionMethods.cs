/*
 * Extension methods that forward bind, unbind and query calls for an element to
 * SolmeTix.FrameBinder without adding any logic of their own.
 */
using Microsoft.Maui.Controls;

namespace SolmeTix.MAUI.Presentation
{
    public static class ElementExtensionMethods
    {
        public static void BindFrame(this Element element, object viewModel)
        {
            SolmeTix.FrameBinder.Bind(element, viewModel);
        }

        public static void UnbindFrame(this Element element)
        {
            SolmeTix.FrameBinder.Unbind(element);
        }

        public static bool IsBinded(this Element element)
        {
            return SolmeTix.FrameBinder.IsViewBinded(element);
        }

        public static object? GetBindedFrame(this Element element)
        {
            return SolmeTix.FrameBinder.GetBindedFrame(element);
        }
    }
}
