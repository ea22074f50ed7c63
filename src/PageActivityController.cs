/*
 * Sets the view model's Active flag to true when the page appears and to false when it disappears.
 * It does this from the page's Appearing and Disappearing events, which are handled between Bind
 * and Unbind.
 */
using Microsoft.Maui.Controls;
using SolmeTix.MAUI;
using System;

namespace SolmeTix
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

        private void OnPageAppearing(object sender, EventArgs e)
        {
            Frame.Active = true;
        }

        private void OnPageDisappearing(object sender, EventArgs e)
        {
            Frame.Active = false;
        }
    }
}
