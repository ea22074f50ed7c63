/*
 * Registers every binding controller with the composition batch. Each registration pairs one kind
 * of frame with the kind of MAUI element it drives, covering pages, labels, buttons, progress
 * indicators, images, text input, switches, menu items, lists, web views and refresh views. As
 * with the other registrations, each one is given as a factory.
 */
using SolmeTix.MAUI.Presentation.Bindings;

namespace SolmeTix
{
    public class PresentationModule
        : Module
    {
        public override void RegisterServices(ICompositionBatch batch)
        {
            // Page-level controllers come first: this one pairs a page view model with its page,
            // and PageActivityController is registered further down.
            batch.RegisterController(()
                => new SolmeTix.MAUI.Presentation.Bindings.PageViewModelWithPageBinder());
            
            batch.RegisterController(()
                => new SolmeTix.MAUI.Presentation.Bindings.FrameWithVisualElementBinder());

            batch.RegisterController(()
                => new SolmeTix.MAUI.Presentation.Bindings.TextFrameWithLabelBinder());

            batch.RegisterController(()
                => new SolmeTix.MAUI.Presentation.Bindings.StringWithLabelBinder());

            // Command frames get two binders, one for Button and one for any View, so a command
            // frame can drive elements that are not buttons.
            batch.RegisterController(()
                => new SolmeTix.MAUI.Presentation.Bindings.CommandFrameWithButtonBinder());

            batch.RegisterController(()
                => new CommandFrameWithViewBinder());

            batch.RegisterController(()
                => new SolmeTix.MAUI.Presentation.Bindings.ButtonFrameWithButtonBinder());

            batch.RegisterController(()
                => new SolmeTix.MAUI.Presentation.Bindings.ProgressBarFrameWithActivityIndicatorBinder());

            batch.RegisterController(()
                => new SolmeTix.MAUI.Presentation.Bindings.ProgressBarFrameWithProgressBarBinder());

            // Three image binders, one for each kind of image source: base64 text, a URI and a
            // byte array. The base64 binder decodes its text on a background task.
            batch.RegisterController(()
                => new SolmeTix.MAUI.Presentation.Bindings.Base64ImageFrameWithImageBinder());

            batch.RegisterController(()
                => new SolmeTix.MAUI.Presentation.Bindings.UriImageFrameWithImageBinder());

            batch.RegisterController(()
                => new SolmeTix.MAUI.Presentation.Bindings.ByteArrayImageFrameWithImageBinder());

            // Entry and Editor each get their own text-editor binder, even though both edit text
            // from the same kind of frame.
            batch.RegisterController(()
                => new SolmeTix.MAUI.Presentation.Bindings.TextEditorFrameWithEntryBinder());

            batch.RegisterController(()
                => new SolmeTix.MAUI.Presentation.Bindings.TextEditorFrameWithEditorBinder());

            batch.RegisterController(()
                => new SolmeTix.MAUI.Presentation.Bindings.CheckBoxFrameWithSwitchBinder());

            batch.RegisterController(()
                => new SolmeTix.MAUI.Presentation.Bindings.PageActivityController());

            // Menu items have two binders: this one for button frames and a text-frame one further
            // down.
            batch.RegisterController(()
                => new SolmeTix.MAUI.Presentation.Bindings.ButtonFrameWithMenuItemBinder());
            
            // List frames can drive a CollectionView, a CarouselView, a plain Layout or a ListView
            // data source, and ListViewFrameWithListViewBinder pairs its own frame type with
            // ListView.
            batch.RegisterController(()
                => new ListFrameWithCollectionViewBinder());

            batch.RegisterController(()
                => new ListFrameWithCarouselViewBinder());

            batch.RegisterController(()
                => new ListFrameWithLayoutBinder());

            batch.RegisterController(()
                => new ListViewFrameWithListViewBinder());

            batch.RegisterController(()
                => new ListFrameWithListViewDataSourceBinder());

            // ItemVMWithViewBinder pairs an item view model with a view, and UnbindableViewBinder
            // follows it.
            batch.RegisterController(()
                => new ItemVMWithViewBinder());

            batch.RegisterController(()
                => new SolmeTix.MAUI.Presentation.Bindings.UnbindableViewBinder());

            batch.RegisterController(() 
                => new SolmeTix.MAUI.Presentation.Bindings.TextFrameWithMenuItemBinder());

            // The last two pair a web frame with a WebView and a refreshable frame with a
            // RefreshView.
            batch.RegisterController(()
                => new WebFrameWithWebViewBinder());

            batch.RegisterController(()
                => new RefreshViewWithRefreshableFrameBinder());
        }
    }
}
