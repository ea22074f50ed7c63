/*
 * Shows a plain string frame as label text once. NeedUnbind reports false because Bind attaches no
 * handlers.
 */
using Microsoft.Maui.Controls;
using SolmeTix.MAUI;

namespace SolmeTix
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
