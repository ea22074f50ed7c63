/*
 * Calls the frame's Execute each time the MenuItem is clicked. The click handler is attached in
 * Bind and detached in Unbind before the base class finishes unbinding.
 */
namespace SolmeTix.MAUI.Presentation.Bindings
{
    using System;
    using Microsoft.Maui.Controls;

    public class ButtonFrameWithMenuItemBinder :BindingController<MenuItem,IButtonFrame>
    {
        #region Overrides of BindingController<MenuItem,IButtonFrame>

        protected override void Bind()
        {
            View.Clicked += OnItemClicked;
        }

        protected override void Unbind()
        {
            View.Clicked -= OnItemClicked;
            base.Unbind();
        }

        private void OnItemClicked(object sender,EventArgs e)
        {
            Frame.Execute();
        }

        #endregion
    }
}
