/*
 * Displays an image whose content comes from a frame's base64 text. The displayed image is set
 * once when binding and again each time the frame reports that its Source changed. A null Source
 * clears the image. Any other Source becomes a stream-backed image source that decodes the text on
 * a background task when the image asks for its stream.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;

namespace SolmeTix.MAUI.Presentation.Bindings
{
    public class Base64ImageFrameWithImageBinder
            : BindingController<Image, IBase64ImageFrame>
    {
        protected override void Bind()
        {
            // The current Source is shown first, so the image is correct before any change
            // notification arrives.
            UpdateImage();
            Frame.PropertyChanged += OnPropertyChanged;
        }

        protected override void Unbind()
        {
            // Detaching the handler before the base unbind stops later Source changes from
            // reaching this binder.
            Frame.PropertyChanged -= OnPropertyChanged;
            base.Unbind();
        }

        private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IBase64ImageFrame.Source))
            {
                UpdateImage();
            }
        }

        private void UpdateImage()
        {
            if (Frame.Source == null)
            {
                View.Source = null;
                return;
            }

            var imageSource = new StreamImageSource();
            // Source is read again inside the task rather than captured here, so decoding uses its
            // value at load time; an empty stream covers a Source cleared in the meantime.
            imageSource.Stream = (cancel) 
                => Task<Stream>.Factory.StartNew(() =>
                {
                    var source = Frame.Source;
                    if (source == null)
                        return new MemoryStream();

                    return new MemoryStream(
                        Convert.FromBase64String(source));

                }, cancel);

            View.Source = imageSource;
        }
    }
}
