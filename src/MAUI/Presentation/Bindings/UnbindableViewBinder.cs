/*
 * Binds nothing; on Unbind it asks the IUnbindable view to unbind itself before the base step
 * runs.
 */
using Microsoft.Maui.Controls;

namespace SolmeTix.MAUI.Presentation.Bindings
{
    public class UnbindableViewBinder : BindingController<IUnbindable, object>
    {
        protected override void Bind()
        {
            
        }

        protected override void Unbind()
        {
            View.Unbind();
            base.Unbind();
        }
    }
}
