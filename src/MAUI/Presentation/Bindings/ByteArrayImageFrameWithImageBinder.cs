namespace SolmeTix.MAUI.Presentation.Bindings
{
    using System.IO;
    using System.Threading.Tasks;
    using Microsoft.Maui.Controls;

    /// <summary>
    /// Shows the frame's raw image bytes in an Image and rebuilds the source whenever the data
    /// property changes.
    /// </summary>
    public class ByteArrayImageFrameWithImageBinder :BindingController<Image,IByteArrayImageFrame>
    {
        protected override void Bind()
        {
            // Shows the current bytes at once; the handler below reacts only to later changes.
            UpdateImage();

            Frame.PropertyChanged += OnPropertyChanged;
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnPropertyChanged;
            base.Unbind();
        }

        /// <summary>Event handler for changes to bindable properties.</summary>
        /// <param name="sender">The object whose property has changed.</param>
        /// <param name="e">Event arguments describing the property name that changed.</param>
        private void OnPropertyChanged(object sender,System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(IByteArrayImageFrame.Data))
            {
                UpdateImage();
            }
        }

        /// <summary>Updates the image based on the new property value.</summary>
        private void UpdateImage()
        {
            // Null data clears the image rather than leaving the previous picture on screen.
            if(Frame.Data == null)
            {
                View.Source = null;
                return;
            }

            // The stream reads Frame.Data when the image loads, not now, so it gets whatever bytes
            // the frame holds at that moment, none if it is null by then. Each load gets its own
            // MemoryStream, so disposing one does not affect later loads.
            var image = new StreamImageSource()
            {
                Stream = (cancel) => Task<Stream>.Factory.StartNew(() => new MemoryStream(Frame.Data ?? new byte[0]),cancel)
            };

            View.Source = image;
        }
    }
}
