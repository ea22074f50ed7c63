using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;

namespace SolmeTix.MAUI.Presentation
{
    public static class DataTemplateExtentionMethods
    {
        /// <summary>Binds the property of each view made from the template to a getter of its context.</summary>
        public static void SetBinding<TSource, TProperty>(this DataTemplate template, BindableProperty property, Func<TSource, TProperty> getter)
        {
            template.SetBinding(property, new TypedBinding<TSource, TProperty>(source => (getter(source), true), null, null));
        }
    }
}
