/*
 * Keeps a CollectionView's items and single selection in step with a list frame in both
 * directions, and passes taps on the frame's own items to it. Bind subscribes to the frame's
 * DataSource and SelectedItemsIndexes changes, to tapped-item messages and to the view's
 * SelectionChanged, then pushes the current items and selection once. Each direction first calls
 * IsSelectedItemsEquals, so a change echoed back from the other side stops there instead of
 * looping.
 */
using System.Linq;

namespace SolmeTix.MAUI.Presentation.Bindings;

public class CollectionViewFrameWithListViewBinder : BindingController<CollectionView, IListFrame>
{
    protected override void Bind()
    {
        SubscribeOnPropertyChanged(Frame, nameof(IListFrame.DataSource), OnDataSourceChanged);
        SubscribeOnPropertyChanged(Frame, nameof(IListFrame.SelectedItemsIndexes), OnFrameSelectedItemsChanged);
        SubscribeOn<Messages.ItemVmTappedMessage>(OnItemTapped);

        View.SelectionChanged += ViewOnSelectionChanged;
        
        OnDataSourceChanged();
        View.SelectionMode = SelectionMode.Single;
    }

    protected override void Unbind()
    {
        View.SelectionChanged -= ViewOnSelectionChanged;
        
        base.Unbind();
    }

    private void OnDataSourceChanged()
    {
        View.ItemsSource = Frame.DataSource;

        OnFrameSelectedItemsChanged();
    }

    private void OnFrameSelectedItemsChanged()
    {
        if (IsSelectedItemsEquals())
            return;

        // The view holds one item, so only the first frame index is shown; with indexes {2,5},
        // item 2 is selected.
        if (Frame.SelectedItemsIndexes.Length == 0)
            View.SelectedItem = null;
        else
            View.SelectedItem = Frame.GetItemAtIndex(Frame.SelectedItemsIndexes.FirstOrDefault());
    }

    private void ViewOnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (IsSelectedItemsEquals())
            return;

        // Clearing the view selection writes an empty array to the frame.
        Frame.SelectedItemsIndexes = View.SelectedItem == null 
            ? new int[0] 
            : new int[] {Frame.IndexOf(View.SelectedItem)};
    }

    /// <summary>
    /// Two empty selections count as equal, while a frame with more than one index never equals the
    /// view's single item.
    /// </summary>
    private bool IsSelectedItemsEquals()
    {
        if (View.SelectedItem == null && Frame.SelectedItemsIndexes.Length == 0)
            return true;

        if (View.SelectedItem == null || Frame.SelectedItemsIndexes.Length == 0)
            return false;

        if (Frame.SelectedItemsIndexes.Length > 1)
            return false;

        // Object equality here is a reference comparison on the item.
        return View.SelectedItem == Frame.GetItemAtIndex(Frame.SelectedItemsIndexes[0]);
    }

    private void OnItemTapped(Messages.ItemVmTappedMessage item)
    {
        // Only items in this frame's data source are forwarded, so a message about another list's
        // item is ignored.
        if (Frame.DataSource.OfType<ItemVM>().Any(x => x == item.ItemVM))
            Frame.ItemClick(item.ItemVM);
    }
}
