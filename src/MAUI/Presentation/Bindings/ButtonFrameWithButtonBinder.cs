/*
 * Copies the frame's DisplayText into the Button's Text once when binding, then again each time
 * the frame reports that DisplayText changed.
 */
namespace SolmeTix.MAUI.Presentation.Bindings
{
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Graphics;

    public class ButtonFrameWithButtonBinder :BindingController<Button,ITextFrame>
    {
        #region Overrides of BindingController<Button,ITextFrame>

        protected override void Bind()
        {
            View.Text = Frame.DisplayText;
            SubscribeOnPropertyChanged(Frame, nameof(Frame.DisplayText), () => View.Text = Frame.DisplayText);
        }

        #endregion
    }
}
