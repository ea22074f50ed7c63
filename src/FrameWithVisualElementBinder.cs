/*
 * Drives a visual element's enabled and visible state from the frame's Normal state and applies it
 * again on every State change.
 */
using Microsoft.Maui.Controls;
using SolmeTix.MAUI;


namespace SolmeTix
{
    public class FrameWithVisualElementBinder : BindingController<VisualElement, IFrame>
    {
        protected override void Bind()
        {
            UpdateStates();

            SubscribeOnPropertyChanged(Frame, "State", UpdateStates);
        }

        private void UpdateStates()
        {
            View.IsEnabled = Frame.IsEnabled(FrameState.Normal);

            // A frame that exposes IManualControlledVisibility decides how visibility is applied
            // to the view. For any other frame, IsVisible is set directly.
            IManualControlledVisibility manualControl = Frame.As<IManualControlledVisibility>();
            if (manualControl == null)
                View.IsVisible = Frame.IsVisible(FrameState.Normal);
            else
                manualControl.ApplyVisualState(View, Frame.IsVisible(FrameState.Normal));
        }
    }
}
