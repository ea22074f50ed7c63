/*
 * Copies the frame's DisplayText into a MenuItem's Text when binding and on each DisplayText
 * change notification. The subscription is removed in Unbind.
 */
namespace SolmeTix.MAUI.Presentation.Bindings
{
    using System.ComponentModel;
    using Microsoft.Maui.Controls;

    public class TextFrameWithMenuItemBinder :BindingController<MenuItem,ITextFrame>
    {
        #region Overrides of BindingController<MenuItem,ITextFrame>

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

        private void OnFramePropertyChanged(object sender,PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(ITextFrame.DisplayText))
            {
                UpdateText();
            }
        }

        private void UpdateText()
        {
            // A null DisplayText leaves the menu item's current text in place rather than clearing
            // it.
            if(Frame.DisplayText == null)
            {
                return;
            }

            View.Text = Frame.DisplayText;
        }

        #endregion
    }
}
