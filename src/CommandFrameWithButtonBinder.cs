/*
 * Calls the frame's Execute on every button click between Bind and Unbind, which add and remove
 * the single click handler.
 */
using Microsoft.Maui.Controls;
using System;
using SolmeTix.MAUI;

namespace SolmeTix
{
    public class CommandFrameWithButtonBinder : BindingController<Button, ICommandFrame>
    {
        protected override void Bind()
        {
            View.Clicked += OnViewClicked;
        }

        private void OnViewClicked(object sender, EventArgs args)
        {
            Frame.Execute();
        }

        protected override void Unbind()
        {
            View.Clicked -= OnViewClicked;
            base.Unbind();
        }
    }
}
