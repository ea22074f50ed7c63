/*
 * Makes the page model the page's BindingContext. It clears that binding, and unbinds the child
 * views, when the page is popped from its nearest NavigationPage ancestor or popped as a modal.
 * That ancestor can only be found once the page has a parent, so Bind defers the lookup until
 * Parent changes if needed.
 */
using System.ComponentModel;
using Microsoft.Maui.Controls;

namespace SolmeTix.MAUI.Presentation.Bindings
{
    public class PageViewModelWithPageBinder : BindingController<Page, IPageVM>
    {
        NavigationPage _navigationPage;
        protected override void Bind()
        {
            Application.Current.ModalPopped += OnPageModalPopped;
            // No parent yet: wait for the first Parent change, then look for the NavigationPage.
            if (View.Parent == null) View.PropertyChanged += OnPageParentChanged;
            else SetupNavigationPage();
            View.BindingContext = Frame;
        }

        void OnPageParentChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(View.Parent)) return;
            // One-shot handler: it detaches itself so the ancestor walk runs only once.
            View.PropertyChanged -= OnPageParentChanged;
            SetupNavigationPage();
        }

        void SetupNavigationPage()
        {
            Element element = View.Parent;
            while(element != null)
            {
                if(element is NavigationPage)
                    break;
                element = element.Parent;
            }

            // With no NavigationPage among the ancestors this stays null, and only a modal pop
            // triggers cleanup.
            _navigationPage = element as NavigationPage;

            if (_navigationPage != null)
                _navigationPage.Popped += OnPagePopped;
        }

        void OnPagePopped(object sender, NavigationEventArgs e)
        {
            if (e.Page == View)
                UnbindPageAndChildren();
        }

        void OnPageModalPopped(object sender, ModalPoppedEventArgs e)
        {
            if (e.Modal == View)
                UnbindPageAndChildren();
        }

        void UnbindPageAndChildren()
        {
            View.BindingContext = null;
            // Unbind child views too
            View.UnbindAllChildren();
        }

        protected override void Unbind()
        {
            Application.Current.ModalPopped -= OnPageModalPopped;
            // Removing a handler that is not attached does nothing, so this line still works after
            // the one-shot handler has detached itself.
            View.PropertyChanged -= OnPageParentChanged;
            if (_navigationPage != null)
                _navigationPage.Popped -= OnPagePopped;
            base.Unbind();
        }
    }
}
