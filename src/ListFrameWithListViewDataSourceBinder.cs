/*
 * Feeds the frame's data source to a list view. It also makes each item's template bind the frame
 * property to the item itself, so each cell gets its own item as its frame.
 */
using Microsoft.Maui.Controls;
using SolmeTix.MAUI;

namespace SolmeTix
{
    public class ListFrameWithListViewDataSourceBinder : BindingController<ListView, IListFrame>
    {
        

        protected override void Bind()
        {
            // Each DataSource change reruns UpdateDataSource, which checks the template and
            // replaces ItemsSource.
            SubscribeOnPropertyChanged(Frame,"DataSource", UpdateDataSource);

            UpdateDataSource();
        }

        protected override void Unbind()
        {
            // Clearing ItemsSource drops the list's reference to the frame's items.
            View.ItemsSource = null;
            base.Unbind();
        }

        private void UpdateDataSource()
        {
            // The wrapper is installed only once; wrapping it again would nest wrappers on every
            // data source change. A list with no template keeps the platform's default cells.
            if (View.ItemTemplate != null && !(View.ItemTemplate is DataTemplateSelectorWrapper))
                View.ItemTemplate = new DataTemplateSelectorWrapper(View);
            View.ItemsSource = Frame.DataSource;
        }

        /// <summary>
        /// Keeps the list's original template. A selector is asked to choose per item; a plain
        /// template is used for every item.
        /// </summary>
        private class DataTemplateSelectorWrapper : DataTemplateSelector
        {
            private readonly DataTemplateSelector? _parent;

            private readonly DataTemplate _template;

            public DataTemplateSelectorWrapper(ListView owner) : base()
            {
                _parent = owner.ItemTemplate as DataTemplateSelector;
                _template = owner.ItemTemplate;
            }

            protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
            {
                var template = _template;
                if (_parent != null)
                    template = _parent.SelectTemplate(item, container);
                // Templates are shared across items, so the binding of FrameProperty to "." (the
                // item itself) is added only the first time a template is handed out.
                if (!template.Bindings.ContainsKey(FrameBinderForms.FrameProperty))
                    template.SetBinding(FrameBinderForms.FrameProperty, ".");
                return template;
            }
        }
    }
}
