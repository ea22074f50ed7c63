/*
 * Binds a list frame to a CollectionView. DataSource feeds ItemsSource, and the view's
 * SelectedItem and the frame's first selected index are mirrored in both directions. Tap messages
 * for items in this list become Frame.ItemClick calls. Scrolling to the last item asks a virtually
 * scrollable frame for its next page. IsSelectedItemsEquals guards both selection directions, so a
 * change made by one side does not bounce back to the other.
 */
namespace SolmeTix.MAUI.Presentation.Bindings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SolmeTix.MAUI.Messages;
    using Microsoft.Maui.Controls;

    public class ListFrameWithCollectionViewBinder :BindingController<CollectionView,IListFrame>
    {
        /// <summary>
        /// True from a page request until the frame raises NextPageLoaded. While true, scrolling
        /// does not request more pages.
        /// </summary>
        public bool LoadingNextPage { get; private set; }

        #region Overrides of BindingController<CollectionView,IListFrame>

        protected override void Bind()
        {
            SubscribeOnPropertyChanged(Frame, nameof(Frame.DataSource), OnDataSourceChanged);
            SubscribeOnPropertyChanged(Frame, nameof(Frame.SelectedItemsIndexes), OnFrameSelectedItemsChanged);
            SubscribeOn<ItemVmTappedMessage>(OnItemTapped);

            View.SelectionChanged += ViewOnSelectionChanged;

            OnDataSourceChanged();

            View.Scrolled += ViewOnScrolled;
        }

        protected override void Unbind()
        {
            View.ItemsSource = null;
            View.SelectionChanged -= ViewOnSelectionChanged;
            View.Scrolled -= ViewOnScrolled;
            base.Unbind();
        }

        private void OnDataSourceChanged()
        {
            // Unlike the carousel binder, a null ItemTemplate is left null rather than wrapped.
            if(View.ItemTemplate != null && !(View.ItemTemplate is DataTemplateSelectorWrapper))
            {
                View.ItemTemplate = new DataTemplateSelectorWrapper(View);
            }

            View.ItemsSource = Frame.DataSource;
            // A new source can change which item an index points to, so the selection is applied
            // again.
            OnFrameSelectedItemsChanged();
        }

        private void OnFrameSelectedItemsChanged()
        {
            if(IsSelectedItemsEquals())
            {
                return;
            }

            // Only the first index is used. For example, [2, 5] selects the item at index 2.
            View.SelectedItem = !Frame.SelectedItemsIndexes.Any()
                ? null
                : Frame.GetItemAtIndex(Frame.SelectedItemsIndexes.FirstOrDefault());
        }

        private void ViewOnSelectionChanged(object sender,SelectionChangedEventArgs e)
        {
            if(IsSelectedItemsEquals())
            {
                return;
            }

            // Writes an empty array when nothing is selected, since the checks above call .Any()
            // on SelectedItemsIndexes.
            Frame.SelectedItemsIndexes = View.SelectedItem == null
                ? new int[0]
                : new[] { Frame.IndexOf(View.SelectedItem) };
        }

        /// <summary>
        /// Returns true when both sides are empty, or when the frame holds exactly one index whose
        /// item matches SelectedItem. For example, with SelectedItem B, the indexes [1] where item
        /// 1 is B give true, while [1, 2] give false.
        /// </summary>
        private bool IsSelectedItemsEquals()
        {
            if(View.SelectedItem == null && !Frame.SelectedItemsIndexes.Any())
            {
                return true;
            }

            if(View.SelectedItem == null || !Frame.SelectedItemsIndexes.Any())
            {
                return false;
            }

            if(Frame.SelectedItemsIndexes.Length > 1)
            {
                return false;
            }

            return View.SelectedItem == Frame.GetItemAtIndex(Frame.SelectedItemsIndexes.First());
        }

        private void OnItemTapped(ItemVmTappedMessage item)
        {
            // The message is not tied to one list, so taps on items outside this DataSource are
            // ignored.
            if(!Frame.DataSource.OfType<ItemVM>().Any(x => x == item.ItemVM))
            {
                return;
            }

            Frame.ItemClick(item.ItemVM);
        }

        private void ViewOnScrolled(object sender,ItemsViewScrolledEventArgs e)
        {
            if(LoadingNextPage)
            {
                return;
            }

            var virtualScrollable = Frame.AsVirtuallyScrollable();

            if(virtualScrollable == null || !virtualScrollable.Enabled)
            {
                return;
            }

            // A DataSource that is not an ICollection has no count and is never paged.
            if(!(Frame.DataSource is System.Collections.ICollection collection))
            {
                return;
            }

            int itemsCount = collection.Count;

            // With 20 items, a LastVisibleItemIndex of 19 requests a page and 18 does not.
            if(e.LastVisibleItemIndex < itemsCount - 1)
            {
                return;
            }

            LoadingNextPage = true;

            Action<bool> complete = null;

            // The handler removes itself, so each request clears LoadingNextPage once. The
            // hasNewRows value is not used.
            complete = hasNewRows =>
            {
                virtualScrollable.NextPageLoaded -= complete;
                LoadingNextPage = false;
            };

            virtualScrollable.NextPageLoaded += complete;
            virtualScrollable.RequestNextPage();
        }

        #endregion

        private class DataTemplateSelectorWrapper :DataTemplateSelector
        {
            private readonly DataTemplateSelector _parent;
            private readonly DataTemplate _template;

            public DataTemplateSelectorWrapper(CollectionView owner)
            {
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
