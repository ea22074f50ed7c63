/*
 * Binds a list frame to a CarouselView. The frame's DataSource becomes ItemsSource, and a single
 * selected index is kept equal to the carousel Position in both directions. Item templates are
 * wrapped so that each rendered item gets FrameBinder.FrameProperty bound to its own binding
 * context. Unbind removes the position handler and clears ItemsSource.
 */
namespace SolmeTix.MAUI.Presentation.Bindings
{
    using System;
    using System.Linq;
    using Microsoft.Maui.Controls;

    public class ListFrameWithCarouselViewBinder :BindingController<CarouselView,IListFrame>
    {
        #region Overrides of BindingController<CarouselView,IListFrame>

        protected override void Bind()
        {
            SubscribeOnPropertyChanged(Frame, nameof(Frame.DataSource), UpdateDataSource);
            SubscribeOnPropertyChanged(Frame, nameof(Frame.SelectedItemsIndexes), OnSelectedItemChanged);

            UpdateDataSource();
            OnSelectedItemChanged();

            View.PositionChanged += ViewOnPositionChanged;
        }

        protected override void Unbind()
        {
            View.PositionChanged -= ViewOnPositionChanged;
            View.ItemsSource = null;
            base.Unbind();
        }

        private void UpdateDataSource()
        {
            // Wrapping only when needed keeps repeated DataSource changes from nesting wrappers
            // inside wrappers.
            if(!(View.ItemTemplate is DataTemplateSelectorWrapper))
            {
                View.ItemTemplate = new DataTemplateSelectorWrapper(View);
            }

            View.ItemsSource = Frame.DataSource;
        }

        private void OnSelectedItemChanged()
        {
            // Only exactly one index moves the carousel. An empty selection or several indexes
            // leave Position as it is.
            if(Frame.SelectedItemsIndexes.Length != 1)
            {
                return;
            }

            var selectedIndex = Frame.SelectedItemsIndexes.Single();

            // A negative index such as [-1] is ignored. An index equal to the current Position is
            // skipped, so no extra PositionChanged event is raised.
            if(selectedIndex < 0 || View.Position == selectedIndex)
            {
                return;
            }

            View.Position = selectedIndex;
        }
        private void ViewOnPositionChanged(object sender,PositionChangedEventArgs e)
        {
            // No write happens when the frame already holds this position. For example, with the
            // frame at [3], a move to 3 writes nothing, while a move to 4 writes [4].
            if(Frame.SelectedItemsIndexes.Length == 1 && Frame.SelectedItemsIndexes.Single() == e.CurrentPosition)
            {
                return;
            }

            Frame.SelectedItemsIndexes = new[] { e.CurrentPosition };
        }

        #endregion

        private class DataTemplateSelectorWrapper :DataTemplateSelector
        {
            private readonly DataTemplateSelector _parent;
            private readonly DataTemplate _template;

            public DataTemplateSelectorWrapper(CarouselView owner)
            {
                // If the original template is a selector, each choice is delegated to it.
                // Otherwise the single template, which may be null, serves every item.
                _parent = owner.ItemTemplate as DataTemplateSelector;
                _template = owner.ItemTemplate;
            }

            /// <summary>Called to select a template. Overriders should implement this method.</summary>
            /// <param name="item">Item object.</param>
            /// <param name="container">Container object into which the item will be renderer.</param>
            /// <returns>The DataTemplate.</returns>
            protected override DataTemplate OnSelectTemplate(object item,BindableObject container)
            {
                var template = _template;

                if(_parent != null)
                {
                    template = _parent.SelectTemplate(item,container);
                }

                // The binding is added once per template and stays on that template object. The
                // lambda binds the property to the item's context itself.
                if(template != null && !template.Bindings.ContainsKey(FrameBinder.FrameProperty))
                {
                    template.SetBinding(
                        FrameBinder.FrameProperty,
                        static (object context) => context);
                }

                return template;
            }
        }
    }
}
