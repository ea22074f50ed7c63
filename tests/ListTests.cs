/*
 * Checks that list controls bound to a ListFrame show its data source, keep its selection indexes
 * in step with their own selection, report item clicks and request more pages, and that all of
 * this stops after UnbindFrame. Each test runs inside App.Run, builds a control, binds it with
 * BindFrame, then changes one side and asserts the other. ItemView rebuilds an item's view from
 * the control's template, so a test can check the item view's binding and tap it. CollectionView,
 * CarouselView, a BindableLayout and ListView are each covered.
 */
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;
using SolmeTix.Stubs;

namespace SolmeTix.Tests
{
    [Collection("Core")]
    public class ListTests
    {
        /// <summary>
        /// The tests compare items by reference with Assert.Same, so every list is filled from
        /// these same three instances.
        /// </summary>
        private static readonly Item[] Items = { new Item("a"), new Item("b"), new Item("c") };

        /// <summary>An item view made from the view's template as the platform makes it.</summary>
        private static View ItemView(ItemsView view, object item)
        {
            // The cast only succeeds because binding has replaced the control's template with a
            // DataTemplateSelector; SelectTemplate picks this item's template and CreateContent
            // builds a fresh view from it.
            var template = Assert.IsAssignableFrom<DataTemplateSelector>(view.ItemTemplate).SelectTemplate(item, view);
            var itemView = (View)template.CreateContent();
            // Giving the view the item as its context is what lets GetBindedFrame on the item view
            // return the item.
            itemView.BindingContext = item;
            return itemView;
        }

        [Fact]
        public void CollectionViewShowsItemsSelectionTapsAndPages()
        {
            App.Run(() =>
            {
                var frame = new ListFrame { DataSource = new List<Item>(Items) };
                // The second frame is bound to its own control, so the empty check on its Clicks
                // shows a tap reaches only the frame of the tapped view.
                var other = new ListFrame { DataSource = new List<Item> { new Item("x") } };
                var paging = new Paging();
                // Paging is attached as the frame's IVirtuallyScrollable extension, and its
                // Requests count shows when scrolling asked for another page.
                frame.ExtendBy<IVirtuallyScrollable>(paging);
                var view = new CollectionView { ItemTemplate = new DataTemplate(() => new Label()) };
                var plain = new CollectionView();
                plain.BindFrame(new ListFrame { DataSource = new List<string> { "s" } });
                // A control bound with no template of its own keeps a null ItemTemplate, while a
                // templated one gets the selector used by ItemView.
                Assert.Null(plain.ItemTemplate);
                view.BindFrame(frame);
                new CollectionView().BindFrame(other);
                Assert.Same(frame.DataSource, view.ItemsSource);

                var itemView = ItemView(view, Items[1]);
                Assert.Same(Items[1], itemView.GetBindedFrame());
                Touch.Tap(itemView);
                Assert.Equal(new object[] { Items[1] }, frame.Clicks);
                Assert.Empty(other.Clicks);

                // Selection runs both ways: index 2 selects Items[2], setting SelectedItem writes
                // back index 0, and null leaves an empty index array.
                frame.SelectedItemsIndexes = new[] { 2 };
                Assert.Same(Items[2], view.SelectedItem);
                view.SelectedItem = Items[0];
                Assert.Equal(new[] { 0 }, frame.SelectedItemsIndexes);
                view.SelectedItem = null;
                Assert.Empty(frame.SelectedItemsIndexes);

                // With three items, a last visible index of 1 is short of the end and asks for
                // nothing; index 2 asks once, and a repeat scroll to the end before Loaded does
                // not ask again. After Loaded, the next scroll to the end asks a second time.
                view.SendScrolled(new ItemsViewScrolledEventArgs { LastVisibleItemIndex = 1 });
                Assert.Equal(0, paging.Requests);
                view.SendScrolled(new ItemsViewScrolledEventArgs { LastVisibleItemIndex = 2 });
                view.SendScrolled(new ItemsViewScrolledEventArgs { LastVisibleItemIndex = 2 });
                Assert.Equal(1, paging.Requests);
                paging.Loaded();
                view.SendScrolled(new ItemsViewScrolledEventArgs { LastVisibleItemIndex = 2 });
                Assert.Equal(2, paging.Requests);

                // Once unbound, ItemsSource is cleared, new selection indexes no longer reach the
                // control, and tapping the earlier item view adds no click.
                view.UnbindFrame();
                Assert.Null(view.ItemsSource);
                frame.SelectedItemsIndexes = new[] { 1 };
                Assert.Null(view.SelectedItem);
                Touch.Tap(itemView);
                Assert.Single(frame.Clicks);
            });
        }

        [Fact]
        public void CarouselPositionFollowsSelection()
        {
            App.Run(() =>
            {
                // The selection index set before binding becomes the carousel Position as soon as
                // it binds.
                var frame = new ListFrame { DataSource = new List<Item>(Items), SelectedItemsIndexes = new[] { 2 } };
                var view = new CarouselView { ItemTemplate = new DataTemplate(() => new Label()) };
                view.BindFrame(frame);
                Assert.Equal(2, view.Position);

                // Moving the carousel writes the new position back as the only selected index.
                view.Position = 1;
                Assert.Equal(new[] { 1 }, frame.SelectedItemsIndexes);
                Assert.Same(Items[0], ItemView(view, Items[0]).GetBindedFrame());
            });
        }

        [Fact]
        public void LayoutMakesOneBoundViewPerItem()
        {
            App.Run(() =>
            {
                // An observable collection is used so the later Add and Insert would reach the
                // layout if it were still watching the rows.
                var rows = new ObservableCollection<Item>(Items);
                var frame = new ListFrame { DataSource = rows };
                var layout = new VerticalStackLayout();
                BindableLayout.SetItemTemplate(layout, new DataTemplate(() => new Label()));
                layout.BindFrame(frame);
                // The layout holds one child per item, in source order, each bound to its own
                // item.
                Assert.Equal(Items, layout.Children.Select(x => ((Element)x).GetBindedFrame()));

                // Replacing DataSource rebuilds the children from the new list.
                frame.DataSource = new List<Item> { Items[0] };
                Assert.Equal(new[] { Items[0] }, layout.Children.Select(x => ((Element)x).GetBindedFrame()));

                // The observable rows are put back before unbinding; unbinding empties the layout,
                // and the later Add and Insert leave it empty.
                frame.DataSource = rows;
                layout.UnbindFrame();
                Assert.Empty(layout.Children);
                rows.Add(new Item("d"));
                rows.Insert(0, new Item("e"));
                Assert.Empty(layout.Children);
            });
        }

        [Fact]
        public void ListViewShowsItemsSelectionAndTaps()
        {
            App.Run(() =>
            {
                var frame = new ListFrame { DataSource = new ObservableCollection<Item>(Items) };
                var view = new ListView { ItemTemplate = new DataTemplate(() => new TextCell()) };
                view.BindFrame(frame);
                // The cast exposes the cells ListView has made, so the cell at row 1 can be
                // checked and passed to NotifyRowTapped.
                var cell = ((ITemplatedItemsView<Cell>)view).TemplatedItems[1];
                Assert.Same(Items[1], cell.GetBindedFrame());

                frame.SelectedItemsIndexes = new[] { 2 };
                Assert.Same(Items[2], view.SelectedItem);
                view.SelectedItem = Items[0];
                Assert.Equal(new[] { 0 }, frame.SelectedItemsIndexes);

                view.SelectedItem = null;
                Assert.Empty(frame.SelectedItemsIndexes);

                // NotifyRowTapped for row 1 records Items[1] as the frame's only click.
                view.NotifyRowTapped(1, cell);
                Assert.Equal(new object[] { Items[1] }, frame.Clicks);

                // A ListView with no template shows each string item as a TextCell whose Text is
                // the string.
                var plain = new ListView();
                plain.BindFrame(new ListFrame { DataSource = new List<string> { "s" } });
                Assert.Equal("s", ((TextCell)((ITemplatedItemsView<Cell>)plain).TemplatedItems[0]).Text);
            });
        }
    }
}
