/*
 * Shows the image named by the frame's Uri string and resolves the source again each time Uri
 * changes.
 */
using System.ComponentModel;
using Microsoft.Maui.Controls;

namespace SolmeTix.MAUI.Presentation.Bindings
{
    public class UriImageFrameWithImageBinder : BindingController<Image, IUriImageFrame>
    {
        protected override void Bind()
        {
            UpdateImage();
            Frame.PropertyChanged += OnPropertyChanged;
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnPropertyChanged;
            base.Unbind();
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Frame.Uri))
            {
                UpdateImage();
            }
        }

        void UpdateImage()
        {
            // A null Uri clears the image.
            if (Frame.Uri == null)
            {
                View.Source = null;
                return;
            }

            // A value containing a scheme separator, such as a web address, is loaded remotely,
            // and anything else, such as "icon.png", is treated as a file name. A malformed
            // address makes the System.Uri constructor throw.
            if (Frame.Uri.Contains("://"))
            {
                View.Source = new UriImageSource() {Uri = new System.Uri(Frame.Uri)};
            }
            else
            {
                View.Source = ImageSource.FromFile(Frame.Uri);
            }
        }
    }
}
