/*
 * Shows a base64 string held by the frame as an image. The image is rendered at bind and again on
 * each Source change, until Unbind detaches the handler. A null source clears the image at once.
 * Otherwise the view gets a stream source that decodes the string on a background task when the
 * image asks for data.
 */
using System;
using System.ComponentModel;
using System.IO;
using Microsoft.Maui.Controls;
using System.Threading.Tasks;
using SolmeTix.MAUI;

namespace SolmeTix
{
    public class Base64ImageFrameWithImageBinder : BindingController<Image, IBase64ImageFrame>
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
            if (e.PropertyName == "Source")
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

            imageSource.Stream = cancel =>
                            Task<Stream>.Factory.StartNew(() =>
                                {
                                    // The task reads Frame.Source again at load time, because it
                                    // may have changed or become null since this source was built.
                                    // A null then yields an empty stream, and the decode happens
                                    // inside the task, not in UpdateImage.
                                    string source = Frame.Source;

                                    if (source == null)
                                    {
                                        return new MemoryStream();
                                    }

                                    return new MemoryStream(Convert.FromBase64String(source));
                                }, cancel);

            View.Source = imageSource;  
        }
    }
}
