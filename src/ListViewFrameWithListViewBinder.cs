/*
 * Syncs a single selection in both directions between a list view and a frame that stores its
 * selection as an array of indexes, and forwards taps to the frame. Each direction first calls
 * IsSelectedItemsEquals, so a change echoed back from the other side stops there.
 */
using System;
using Microsoft.Maui.Controls;
using System.Linq;
using SolmeTix.MAUI;

namespace SolmeTix
{
    public class ListViewFrameWithListViewBinder : BindingController<ListView, IListFrame>
    {
        protected override void Bind()
        {
            SubscribeOnPropertyChanged(Frame, "DataSource", OnDataSourceChanged);
            SubscribeOnPropertyChanged(Frame, "SelectedItemsIndexes", OnFrameSelectedItemsChanged);
            View.ItemSelected += OnViewSelectedItemChanged;
            View.ItemTapped += OnViewTap;
            OnDataSourceChanged();
        }

        protected override void Unbind()
        {
            View.ItemTapped -= OnViewTap;
            View.ItemSelected -= OnViewSelectedItemChanged;
            base.Unbind();
        }

        private void OnDataSourceChanged()
        {
            View.ItemsSource = Frame.DataSource;
            // A new data source may hold a different item at the selected index, so the selection
            // is applied again after ItemsSource changes.
            OnFrameSelectedItemsChanged();
        }

        private void OnFrameSelectedItemsChanged()
        {
            if (IsSelectedItemsEquals()) return;

            if (Frame.SelectedItemsIndexes.Length == 0)
                View.SelectedItem = null;
            else
                View.SelectedItem = Frame.GetItemAtIndex(Frame.SelectedItemsIndexes.FirstOrDefault());
        }

        private void OnViewSelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            if (IsSelectedItemsEquals()) return;
            // Clearing the selection writes an empty array, which the checks above read.
            Frame.SelectedItemsIndexes = View.SelectedItem == null
                ? new int[0]
                : new[] { Frame.IndexOf(View.SelectedItem) };
        }

        private bool IsSelectedItemsEquals()
        {
            if (View.SelectedItem == null && Frame.SelectedItemsIndexes.Length == 0)
                return true;

            if (View.SelectedItem == null || Frame.SelectedItemsIndexes.Length == 0)
                return false;

            // More than one index never matches a single selected item, so the next view selection
            // replaces the frame's list with one index.
            if (Frame.SelectedItemsIndexes.Length > 1)
                return false;

            // Compares by reference. For indexes [2], this is equal only when SelectedItem is the
            // same object as the item at index 2.
            return View.SelectedItem == Frame.GetItemAtIndex(Frame.SelectedItemsIndexes[0]);
        }

        private void OnViewTap(object sender, ItemTappedEventArgs e)
        {
            // Taps reach ItemClick whether or not the selection changed.
            Frame.ItemClick(e.Item);
        }
    }
}
