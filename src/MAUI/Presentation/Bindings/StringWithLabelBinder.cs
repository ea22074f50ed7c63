/*
 * Copies the bound string into the label's Text once, with no subscription to later changes.
 */
using Microsoft.Maui.Controls;

namespace SolmeTix.MAUI.Presentation.Bindings
{
    public class StringWithLabelBinder : BindingController<Label, string>
    {
        protected override bool NeedUnbind
        {
            get { return false; }
        }

        protected override void Bind()
        {
            View.Text = Frame;
        }
    }
}
