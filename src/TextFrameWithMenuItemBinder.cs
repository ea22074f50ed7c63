/*
 * Shows the frame's DisplayText as the menu item's text. The text is set at bind and refreshed on
 * each DisplayText change until Unbind.
 */
using Microsoft.Maui.Controls;
using System.ComponentModel;
using SolmeTix.MAUI;

namespace SolmeTix
{
    public class TextFrameWithMenuItemBinder : BindingController<MenuItem, ITextFrame>
    {
        protected override void Bind()
        {
            Frame.PropertyChanged += OnFramePropertyChanged;
            UpdateText();
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;
            base.Unbind();
        }

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DisplayText")
            {
                UpdateText();
            }
        }

        private void UpdateText()
        {
            // A null DisplayText keeps the text already on the item instead of clearing it.
            if (Frame.DisplayText == null)
                return;
            View.Text = Frame.DisplayText;
        }
    }
}
