/*
 * Runs the frame's Execute for each click on the menu item, from Bind until Unbind removes the
 * click handler.
 */
using Microsoft.Maui.Controls;
using SolmeTix.MAUI;
using System;

namespace SolmeTix
{
    public class ButtonFrameWithMenuItemBinder : BindingController<MenuItem, IButtonFrame>
    {
        protected override void Bind()
        {
            View.Clicked += OnItemClicked;
        }

        protected override void Unbind()
        {
            View.Clicked -= OnItemClicked;
            base.Unbind();
        }

        private void OnItemClicked(object sender, EventArgs e)
        {
            Frame.Execute();
        }
    }
}
