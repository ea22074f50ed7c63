/*
 * Spins the activity indicator while the frame is visible in its Normal state. The state is
 * applied at bind and read again on each State change, until Unbind detaches the handler.
 */
using System.ComponentModel;
using Microsoft.Maui.Controls;
using SolmeTix.MAUI;

namespace SolmeTix
{
    public class ProgressBarFrameWithActivityIndicatorBinder : BindingController<ActivityIndicator, IProgressBarFrame>
    {
        protected override void Bind()
        {
            UpdateAnimation();

            Frame.PropertyChanged += OnFramePropertyChanged;
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;
            base.Unbind();
        }

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "State")
                UpdateAnimation();
        }

        private void UpdateAnimation()
        {
            View.IsRunning = Frame.IsVisible(FrameState.Normal);
        }
    }

}
