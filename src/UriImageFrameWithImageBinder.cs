/*
 * Shows an image frame's Uri string in an Image, loading it once on bind and again on each Uri
 * change notification until unbound.
 */
using System.ComponentModel;
using Microsoft.Maui.Controls;

namespace SolmeTix
{
	public class UriImageFrameWithImageBinder : BindingController<Image, IUriImageFrame>
	{
		#region BindingController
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
		#endregion

		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(IUriImageFrame.Uri))
			{
				UpdateImage();
			}
		}

		private void UpdateImage()
		{
			// A null Uri clears the image.
			if (Frame.Uri == null)
			{
				View.Source = null;
				return;
			}

			// Any string containing "://" becomes a UriImageSource, and the System.Uri constructor
			// throws if the string is not a valid absolute URI. Anything else, such as "icon.png",
			// is loaded as a file.
			if (Frame.Uri.Contains("://"))
			{
				View.Source = new UriImageSource { Uri = new System.Uri(Frame.Uri) };
				return;
			}

			View.Source = ImageSource.FromFile(Frame.Uri);
		}
	}
}
