/*
 * Keeps the frame's nullable Checked value and a switch's toggled state in step in both
 * directions.
 */
using System.ComponentModel;
using Microsoft.Maui.Controls;
using SolmeTix.MAUI;

namespace SolmeTix
{
    public class CheckBoxFrameWithSwitchBinder : BindingController<Switch, ICheckBoxFrame>
    {
        protected override void Bind()
        {
            // A frame with no value yet is given the switch's current state, not left null.
            // Otherwise the frame's value is pushed to the switch.
            if (Frame.Checked.HasValue)
                UpdateViewValue(Frame.Checked.Value);
            else
                Frame.Checked = View.IsToggled;
            Frame.PropertyChanged += OnFramePropertyChanged;
            View.Toggled += OnValueChanged;
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;
            View.Toggled -= OnValueChanged;
            
            base.Unbind();
        }

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // A Checked value reset to null later shows as off.
            if (args.PropertyName == "Checked")
                UpdateViewValue(Frame.Checked.GetValueOrDefault());
        }
        
        private void UpdateViewValue(bool on)
        {
            // Setting IsToggled raises Toggled, which writes the same value back to the frame. If
            // that raises another Checked notification, this check ends the loop.
            if (View.IsToggled == on)
                return;
            View.IsToggled = on;
        }

        private void OnValueChanged(object sender, ToggledEventArgs e)
        {
            Frame.Checked = e.Value;
        }
    }
}
