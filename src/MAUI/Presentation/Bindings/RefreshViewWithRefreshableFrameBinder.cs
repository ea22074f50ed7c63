/*
 * Connects a RefreshView's pull-to-refresh to the frame. The view's Refreshing event starts the
 * frame's refresh, and the frame's OnRefreshed callback ends the view's refreshing state.
 */
using System;
using Microsoft.Maui.Controls;

namespace SolmeTix.MAUI.Presentation.Bindings
{
    /// <summary>Takes care of communication between <see cref="RefreshView"/> and <see cref="RefreshableFrame"/></summary>
    public class RefreshViewWithRefreshableFrameBinder : BindingController<RefreshView, RefreshableFrame>
    {
        protected override void Bind()
        {
            View.Refreshing += ViewOnRefreshing;
            Frame.OnRefreshed += FrameOnRefreshed;
            View.IsEnabled = true;
        }

        void ViewOnRefreshing(object sender, EventArgs e)
        {
            Frame.StartRefresh();
        }

        void FrameOnRefreshed(RefreshResultEnum result)
        {
            // Clears the refreshing state for every RefreshResultEnum value; the result itself is
            // not inspected.
            View.IsRefreshing = false;
        }

        protected override void Unbind()
        {
            View.Refreshing -= ViewOnRefreshing;
            Frame.OnRefreshed -= FrameOnRefreshed;
            base.Unbind();
        }
    }
}
