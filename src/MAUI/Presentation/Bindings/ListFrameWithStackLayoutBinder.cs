/*
 * Mirrors the frame's DataSource into the StackLayout's children, rebuilding them from the
 * BindableLayout item template on bind and on every DataSource change, and clearing them on
 * unbind.
 */
using System;
using System.ComponentModel;
using SolmeTix.MAUI.Presentation.Bindings;
using Microsoft.Maui.Controls;

namespace SolmeTix.MAUI.Presentation.Bindings;

public class ListFrameWithStackLayoutBinder : BindingController<StackLayout, IListFrame>
{
    protected override void Bind()
    {
        SubscribeOnPropertyChanged(Frame, "DataSource", UpdateDataSource);
        // Fills the layout now, since the subscription only reacts to later changes.
        UpdateDataSource();
    }

    protected override void Unbind()
    {
        View.Children.Clear();
        base.Unbind();
    }

    private void UpdateDataSource()
    {
        View.Children.Clear();
        // A null DataSource leaves the layout empty.
        if (Frame.DataSource == null)
        {
            return;
        }

        DataTemplate? itemTemplate = BindableLayout.GetItemTemplate(View);
        if (itemTemplate == null)
        {
            throw new InvalidOperationException("ItemTemplate must be set in XAML.");
        }

        foreach (object item in Frame.DataSource)
        {
            View view = (View)itemTemplate.CreateContent();
            view.BindingContext = item;
            // Binds FrameProperty to the item itself unless the template already supplies its own
            // binding for it.
            if (!itemTemplate.Bindings.ContainsKey(FrameBinder.FrameProperty))
            {
                view.SetBinding(FrameBinder.FrameProperty, ".");
            }

            View.Children.Add(view);
        }
    }
}
