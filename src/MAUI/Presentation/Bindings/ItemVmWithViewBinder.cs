/*
 * Turns taps on a view into an ItemVmTappedMessage that carries the bound ItemVM.
 * ListFrameWithCollectionViewBinder subscribes to this message and passes taps on its own items to
 * its frame. A new recognizer is added to the view on Bind and removed again on Unbind.
 */
using System.Collections.Generic;
using SolmeTix.MAUI.Messages;
using Microsoft.Maui.Controls;

namespace SolmeTix.MAUI.Presentation.Bindings
{
    public class ItemVMWithViewBinder :BindingController<View,ItemVM>
    {
        private TapGestureRecognizer _tapGestureRecognizer;

        #region Overrides of BindingController<View,ItemVM>

        protected override void Bind()
        {
            _tapGestureRecognizer = new TapGestureRecognizer();
            _tapGestureRecognizer.Tapped += TapGestureRecognizerOnTapped;

            View.GestureRecognizers.Add(_tapGestureRecognizer);
        }

        private void TapGestureRecognizerOnTapped(object sender,TappedEventArgs e)
        {
            Publish(new ItemVmTappedMessage { ItemVM = Frame });
        }

        protected override void Unbind()
        {
            // The null check lets Unbind run even when Bind never ran or Unbind already ran, since
            // the field is cleared below.
            if(_tapGestureRecognizer != null)
            {
                _tapGestureRecognizer.Tapped -= TapGestureRecognizerOnTapped;
                View.GestureRecognizers.Remove(_tapGestureRecognizer);

                _tapGestureRecognizer = null;
            }

            base.Unbind();
        }

        #endregion
    }
}
