namespace SolmeTix.MAUI.Presentation.Bindings
{
    using System.ComponentModel;
    using Microsoft.Maui.Controls;

    /// <summary>
    /// Two-way sync between a Switch and a nullable Checked value; a null value takes the switch's
    /// current state instead of overwriting it.
    /// </summary>
    public class CheckBoxFrameWithSwitchBinder :BindingController<Switch,ICheckBoxFrame>
    {
        /// <summary>Called after the View and Frame have been set.</summary>
        protected override void Bind()
        {
            // A set value wins over the switch. An unset value is filled from the switch, so both
            // agree before the handlers are attached.
            if(Frame.Checked.HasValue)
            {
                UpdateViewValue(Frame.Checked.Value);
            }
            else
            {
                Frame.Checked = View.IsToggled;
            }

            Frame.PropertyChanged += OnFramePropertyChanged;
            View.Toggled += OnValueChanged;
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;
            View.Toggled -= OnValueChanged;
            base.Unbind();
        }

        /// <summary>Event handler for changes to bindable properties.</summary>
        /// <param name="sender">The object whose property has changed.</param>
        /// <param name="args">Event arguments describing the property name that changed.</param>
        private void OnFramePropertyChanged(object sender,PropertyChangedEventArgs args)
        {
            if(args.PropertyName == nameof(ICheckBoxFrame.Checked))
            {
                // A null that arrives later turns the switch off, unlike the first bind, where
                // null takes the switch's state.
                UpdateViewValue(Frame.Checked.GetValueOrDefault());
            }
        }

        /// <summary>Updates the <see cref="Switch.IsToggled"/> status.</summary>
        /// <param name="on">Is toggled.</param>
        private void UpdateViewValue(bool on)
        {
            // Skipping an unchanged value avoids raising Toggled, which would write the same value
            // back into the frame.
            if(View.IsToggled == on)
            {
                return;
            }

            View.IsToggled = on;
        }

        private void OnValueChanged(object sender,ToggledEventArgs e)
        {
            Frame.Checked = e.Value;
        }
    }
}
