/*
 * Shows a text frame's DisplayText in a Label, copying it once on bind and again on each
 * DisplayText change notification.
 */
using Microsoft.Maui.Controls;

namespace SolmeTix
{
	public class TextFrameWithLabelBinder : BindingController<Label, ITextFrame>
	{
		#region BindingController
		protected override void Bind()
		{
			UpdateText();
			SubscribeOnPropertyChanged(Frame, nameof(ITextFrame.DisplayText), UpdateText);
		}
		#endregion

		private void UpdateText()
		{
			View.Text = Frame.DisplayText;
		}
	}
}
