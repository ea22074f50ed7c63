/*
 * Shows the frame's DisplayText on a Label, set on Bind and refreshed whenever DisplayText
 * changes; nothing flows back to the frame.
 */
using Microsoft.Maui.Controls;

namespace SolmeTix.MAUI.Presentation.Bindings
{
    /// <summary>Binds a <see cref="ITextFrame"/> with desired <see cref="Label"/> element</summary>
    public class TextFrameWithLabelBinder : BindingController<Label, ITextFrame>
    {
        protected override void Bind()
        {
            UpdateText();
            SubscribeOnPropertyChanged(Frame, nameof(Frame.DisplayText), UpdateText);
        }

        void UpdateText()
        {
            View.Text = Frame.DisplayText;
        }
    }
}
