/*
 * Makes the view model the page's binding context and unbinds on its own once the page is popped,
 * either from its nearest NavigationPage ancestor or as a modal. A page with no parent yet waits
 * for Parent to be set before it looks for that ancestor.
 */
using System.ComponentModel;
using Microsoft.Maui.Controls;
using SolmeTix.MAUI;

namespace SolmeTix
{
    public class PageViewModelWithPageBinder : BindingController<Page, IPageVM>
    {
        private NavigationPage? _navigationPage;

        protected override void Bind()
        {
            Microsoft.Maui.Controls.Application.Current.ModalPopped += OnPageModalPopped;

            if (View.Parent == null)
                View.PropertyChanged += OnPageParentChanged;
            else
                SetupNavigationPage();

            View.BindingContext = Frame;
        }

        private void OnPageParentChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Parent") return;
            // One-shot: only the first Parent change is used.
            View.PropertyChanged -= OnPageParentChanged;
            SetupNavigationPage();
        }

        private void SetupNavigationPage()
        {
            Element? element = View.Parent;
            // Walks up to the first NavigationPage. Without one, only a modal pop triggers
            // unbinding.
            while (element != null)
            {
                if (element is NavigationPage) break;
                element = element.Parent;
            }

            _navigationPage = element as NavigationPage;

            if (_navigationPage != null)
                _navigationPage.Popped += OnPagePopped;
        }

        private void OnPagePopped(object? sender, NavigationEventArgs e)
        {
            // Popped fires for any page popped from that stack, so unbinding happens only when the
            // popped page is this one.
            if (e.Page == View)
                Unbind();
        }

        private void OnPageModalPopped(object? sender, ModalPoppedEventArgs e)
        {
            if (e.Modal == View)
                Unbind();
        }

        protected override void Unbind()
        {
            View.BindingContext = null;

            Microsoft.Maui.Controls.Application.Current.ModalPopped -= OnPageModalPopped;
            // The parent handler is removed too, for a page unbound before it ever got a parent.
            View.PropertyChanged -= OnPageParentChanged;
            if (_navigationPage != null)
                _navigationPage.Popped -= OnPagePopped;

            base.Unbind();
        }
    }
}
