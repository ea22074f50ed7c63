/*
 * Shows the frame's value on a ProgressBar as a 0 to 1 fraction of its MinValue to MaxValue range.
 * The fraction is set directly when bound, then animated whenever Value, MinValue or MaxValue
 * changes.
 */
using System.ComponentModel;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace SolmeTix.MAUI.Presentation.Bindings
{
    public class ProgressBarFrameWithProgressBarBinder : BindingController<ProgressBar, IProgressBarFrame>
    {
        protected override void Bind()
        {
            // Both differences are cast to double before dividing; for example MinValue 10,
            // MaxValue 60 and Value 35 give 25 / 50 = 0.5.
            View.Progress = (double) (Frame.Value - Frame.MinValue) / (double) (Frame.MaxValue - Frame.MinValue);
            Frame.PropertyChanged += OnFramePropertyChanged;
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;
            base.Unbind();
        }

        void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(Frame.Value):
                case nameof(Frame.MaxValue):
                case nameof(Frame.MinValue):
                    // Animates from the current position to the new fraction over 250 ms at
                    // constant speed.
                    View.ProgressTo(
                        (double) (Frame.Value - Frame.MinValue) / (double) (Frame.MaxValue - Frame.MinValue),
                        250,
                        Easing.Linear
                    );
                    break;
            }
        }
    }
}
