/*
 * Shows the frame's DisplayText on a button, setting it at bind and again whenever DisplayText
 * changes.
 */
using Microsoft.Maui.Controls;
using SolmeTix.MAUI;

namespace SolmeTix
{
    public class ButtonFrameWithButtonBinder : BindingController<Button, ITextFrame>
    {
        protected override void Bind()
        {
            View.Text = Frame.DisplayText;
            SubscribeOnPropertyChanged(Frame, "DisplayText", () => View.Text = Frame.DisplayText);
        }
    }
}
