/*
 * Runs the activity indicator while the frame reports itself visible in FrameState.Progress,
 * setting IsRunning once on Bind and again whenever the frame's State property changes.
 */
using System;
using System.ComponentModel;
using Microsoft.Maui.Controls;

namespace SolmeTix.MAUI.Presentation.Bindings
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

        void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(Frame.State))
            {
                UpdateAnimation();
            }
        }

        void UpdateAnimation()
        {
            // This is recomputed on every State change, so the spinner stops as soon as the frame
            // leaves the Progress state.
            View.IsRunning = Frame.IsVisible(FrameState.Progress);
        }
    }
}
