/*
 * Shows the frame's byte array as an image and renders it again on each Data change until Unbind.
 * A null array clears the image. Otherwise a stream source wraps the bytes on a background task
 * when the image loads.
 */
using System.ComponentModel;
using System.IO;
using Microsoft.Maui.Controls;
using System.Threading.Tasks;
using SolmeTix.MAUI;

namespace SolmeTix
{
    public class ByteArrayImageFrameWithImageBinder : BindingController<Image, IByteArrayImageFrame>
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

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Data")
            {
                UpdateImage();
            }
        }

        private void UpdateImage()
        {
            if (Frame.Data == null)
            {
                View.Source = null;
                return;
            }

            // Data is read when the task runs, not when the source is built, so an array set to
            // null in between becomes an empty one rather than a null passed to MemoryStream.
            var imageSource = new StreamImageSource
            {
                Stream = cancel =>
                            Task<Stream>.Factory.StartNew(() => new MemoryStream(Frame.Data ?? new byte[0]), cancel)
            };
            View.Source = imageSource;  

        }
    }
}
