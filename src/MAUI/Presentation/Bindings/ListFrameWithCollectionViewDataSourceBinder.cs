/*
 * Feeds a list frame's data source into a CollectionView and wraps the view's item template so
 * each chosen template carries a FrameProperty binding to its item. Bind applies the data source
 * once and again on each DataSource change, while Unbind detaches the items.
 */
namespace SolmeTix.MAUI.Presentation.Bindings;

public class ListFrameWithCollectionViewDataSourceBinder : BindingController<CollectionView, IListFrame>
{
    protected override void Bind()
    {
        SubscribeOnPropertyChanged(Frame, nameof(IListFrame.DataSource), UpdateDataSource);
        UpdateDataSource();
    }

    protected override void Unbind()
    {
        View.ItemsSource = null;
        base.Unbind();
    }

    private void UpdateDataSource()
    {
        // Wraps the template only once, so the wrapper never captures an earlier wrapper as its
        // parent. A view with no template keeps the platform's default item views.
        if (View.ItemTemplate != null && View.ItemTemplate is not DataTemplateSelectorWrapper)
            View.ItemTemplate = new DataTemplateSelectorWrapper(View);

        View.ItemsSource = Frame.DataSource;
    }

    /// <summary>
    /// Captures the owner's template when built; if that template is itself a selector, choosing is
    /// delegated to it, otherwise the one fixed template is returned.
    /// </summary>
    private class DataTemplateSelectorWrapper : DataTemplateSelector
    {
        private readonly DataTemplateSelector _parent;
        private readonly DataTemplate _template;

        public DataTemplateSelectorWrapper(CollectionView owner)
        {
            _parent = owner.ItemTemplate as DataTemplateSelector;
            _template = owner.ItemTemplate;
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var result = _template;
            if (_parent != null)
                result = _parent.SelectTemplate(item, container);

            // The binding is added only when missing, so a template reused for many items gets it
            // once; "." binds to the item itself.
            if(!result.Bindings.ContainsKey(FrameBinder.FrameProperty))
                result.SetBinding(FrameBinder.FrameProperty, ".");

            return result;
        }
    }
}
