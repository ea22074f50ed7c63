/*
 * Feeds the frame's DataSource into a Layout as its BindableLayout items source, and installs a
 * selector wrapper so each generated item view gets FrameBinder.FrameProperty bound to its own
 * item. Bind applies the current source and registers the same update for DataSource changes.
 * Unbind empties the items source and removes the children.
 */
using System;
using Microsoft.Maui.Controls;

namespace SolmeTix.MAUI.Presentation.Bindings
{
    /// <summary>Binds a <see cref="IListFrame"/> with desired <see cref="Layout"/> element</summary>
    public class ListFrameWithLayoutBinder : BindingController<Layout, IListFrame>
    {
        protected override void Bind()
        {
            SubscribeOnPropertyChanged(Frame, nameof(Frame.DataSource), UpdateDataSource);
            UpdateDataSource();
        }

        protected override void Unbind()
        {
            BindableLayout.SetItemsSource(View, null);
            View.Children.Clear();
            base.Unbind();
        }

        void UpdateDataSource()
        {
            try
            {
                // A null DataSource returns before touching the layout, so the items set earlier
                // keep showing.
                if (Frame.DataSource == null) return;
                var currentSelector = BindableLayout.GetItemTemplateSelector(View);
                // Wrapping happens only once: later updates find the wrapper already installed and
                // just swap the items source, so a wrapper never wraps another wrapper.
                if (!(currentSelector is DataTemplateSelectorWrapper))
                {
                    // The constructor reads the layout's current selector and template, so it must
                    // run before the template is cleared below.
                    currentSelector = new DataTemplateSelectorWrapper(View);
                    // The wrapper holds the template now; a template left set would win over it.
                    BindableLayout.SetItemTemplate(View, null);
                    BindableLayout.SetItemTemplateSelector(View, currentSelector);
                }
                BindableLayout.SetItemsSource(View, Frame.DataSource);
            }
            catch (System.Exception x)
            {
                Console.WriteLine(x);
                throw;
            }
        }

        class DataTemplateSelectorWrapper : DataTemplateSelector
        {
            readonly DataTemplateSelector _parent;
            readonly DataTemplate _template;
            
            public DataTemplateSelectorWrapper(Layout owner)
            {
                _parent = BindableLayout.GetItemTemplateSelector(owner);
                _template = BindableLayout.GetItemTemplate(owner);
            }

            protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
            {
                // A selector already on the layout takes precedence over the plain template; with
                // neither, null is returned.
                var result = _template;
                if (_parent != null)
                    result = _parent.SelectTemplate(item, container);
                if (result != null)
                {
                    var bindings = result.Bindings;
                    // DataTemplate instances are shared across items, so this binding is added on
                    // the first selection and skipped afterwards. It binds to the item's binding
                    // context itself, so item A's view gets A as its frame.
                    if (!bindings.ContainsKey(FrameBinder.FrameProperty))
                    {
                        result.SetBinding(FrameBinder.FrameProperty, static (object context) => context);
                    }
                }

                return result;
            }
        }
    }
}
