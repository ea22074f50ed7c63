/*
 * Mirrors page visibility into the page model: Appearing sets Frame.Active to true and
 * Disappearing sets it to false, with both handlers attached in Bind and removed in Unbind.
 */
using Microsoft.Maui.Controls;

namespace SolmeTix.MAUI.Presentation.Bindings
{
    public class PageActivityController : BindingController<Page, IPageVM>
    {
        protected override void Bind()
        {
            View.Appearing += OnPageAppearing;
            View.Disappearing += OnPageDisappearing;
        }

        protected override void Unbind()
        {
            View.Appearing -= OnPageAppearing;
            View.Disappearing -= OnPageDisappearing;
            base.Unbind();
        }

        void OnPageAppearing(object sender, System.EventArgs e)
        {
            Frame.Active = true;
        }

        void OnPageDisappearing(object sender, System.EventArgs e)
        {
            Frame.Active = false;
        }
    }
}
