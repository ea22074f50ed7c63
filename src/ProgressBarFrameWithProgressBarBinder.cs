/*
 * Maps the frame's value into the progress bar's range of 0 to 1. It is set directly at bind and
 * animated on later changes.
 */
using System;
using System.ComponentModel;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using SolmeTix.MAUI;

namespace SolmeTix
{
    public class ProgressBarFrameWithProgressBarBinder : BindingController<ProgressBar, IProgressBarFrame>
    {
        protected override void Bind()
        {
            // This is the fraction of the span from MinValue to MaxValue. For example, min 0, max
            // 200 and value 50 give 50 / 200 = 0.25.
            View.Progress = (double)(Frame.Value - Frame.MinValue) / (double)(Frame.MaxValue - Frame.MinValue);
            Frame.PropertyChanged += OnFramePropertyChanged;
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;

            base.Unbind();
        }

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case "Value":
                case "MaxValue":
                case "MinValue":
                    // A change to the value or to either bound animates the bar linearly over 250
                    // ms instead of making it jump.
                    View.ProgressTo((double)(Frame.Value - Frame.MinValue) / (double)(Frame.MaxValue - Frame.MinValue), 250, Easing.Linear);
                    break;
                default: 
                    break;
            }

        }
    }

}
