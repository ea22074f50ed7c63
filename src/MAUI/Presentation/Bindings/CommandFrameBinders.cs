namespace SolmeTix.MAUI.Presentation.Bindings
{
    using System;
    using Microsoft.Maui.Controls;

    /// <summary>
    /// Buttons use their Clicked event; other views are handled by the tap-gesture binder below.
    /// </summary>
    public class CommandFrameWithButtonBinder :BindingController<Button,ICommandFrame>
    {

        #region Overrides of BindingController<Button,ICommandFrame>

        protected override void Bind()
        {
            View.Clicked += OnViewClicked;
        }

        private void OnViewClicked(object sender,EventArgs args)
        {
            Frame.Execute();
        }

        protected override void Unbind()
        {
            View.Clicked -= OnViewClicked;
            base.Unbind();
        }

        #endregion
    }

    public class CommandFrameWithViewBinder :BindingController<View,ICommandFrame>
    {
        private TapGestureRecognizer _tapGesture;

        /// <summary>
        /// Excludes Button so a button bound to a command frame gets only the Clicked binder and
        /// does not execute twice.
        /// </summary>
        protected override bool CanBind => !(View is Button);

        /// <summary>View and Frame are valid at this point and bind could go on.</summary>
        protected override void Bind()
        {
            // A new recognizer is made on each bind; Unbind takes it off the view again.
            _tapGesture = new TapGestureRecognizer();

            _tapGesture.Tapped += OnTap;
            View.GestureRecognizers.Add(_tapGesture);
        }

        protected override void Unbind()
        {
            _tapGesture.Tapped -= OnTap;
            View.GestureRecognizers.Remove(_tapGesture);
            base.Unbind();
        }

        private void OnTap(object sender,TappedEventArgs e)
        {
            Frame.Execute();
        }
    }
}
