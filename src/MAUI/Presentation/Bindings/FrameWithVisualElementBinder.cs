/*
 * Keeps a VisualElement's enabled and visible state in step with the frame, both when binding and
 * on each State change. If the frame provides an IManualControlledVisibility, visibility goes
 * through its ApplyVisualState instead of IsVisible.
 */
namespace SolmeTix.MAUI.Presentation.Bindings
{
    using Microsoft.Maui.Controls;

    public class FrameWithVisualElementBinder :BindingController<VisualElement,IFrame>
    {
        #region Overrides of BindingController<VisualElement,IFrame>

        protected override void Bind()
        {
            UpdateStates();
            SubscribeOnPropertyChanged(Frame, nameof(Frame.State), UpdateStates);
        }

        private void UpdateStates()
        {
            View.IsEnabled = Frame.IsEnabled();

            // IsEnabled is always written directly. Only visibility can be handed to the custom
            // manager.
            var customManager = Frame.As<IManualControlledVisibility>();

            if(customManager == null)
            {
                View.IsVisible = Frame.IsVisible();
                return;
            }

            customManager.ApplyVisualState(View,Frame.IsVisible());
        }

        #endregion
    }
}
