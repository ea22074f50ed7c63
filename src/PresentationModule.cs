using SolmeTix.MAUI.Presentation.Bindings;

namespace SolmeTix
{
    public class PresentationModule
        : Module
    {
        /// <summary>
        /// Registers every view binder the MAUI layer offers, one instance per factory call.
        /// </summary>
        public override void RegisterServices(ICompositionBatch batch)
        {
            batch.RegisterController(()
                => new PageViewModelWithPageBinder());
            
            batch.RegisterController(()
                => new FrameWithVisualElementBinder());

            batch.RegisterController(()
                => new TextFrameWithLabelBinder());

            batch.RegisterController(()
                => new StringWithLabelBinder());

            batch.RegisterController(()
                => new CommandFrameWithButtonBinder());

            batch.RegisterController(()
                => new CommandFrameWithViewBinder());

            batch.RegisterController(()
                => new ButtonFrameWithButtonBinder());

            batch.RegisterController(()
                => new ProgressBarFrameWithActivityIndicatorBinder());

            batch.RegisterController(()
                => new ProgressBarFrameWithProgressBarBinder());

            batch.RegisterController(()
                => new Base64ImageFrameWithImageBinder());

            batch.RegisterController(()
                => new UriImageFrameWithImageBinder());

            batch.RegisterController(()
                => new ByteArrayImageFrameWithImageBinder());

            batch.RegisterController(()
                => new TextEditorFrameWithEntryBinder());

            batch.RegisterController(()
                => new TextEditorFrameWithEditorBinder());

            batch.RegisterController(()
                => new CheckBoxFrameWithSwitchBinder());

            batch.RegisterController(()
                => new PageActivityController());

            batch.RegisterController(()
                => new ButtonFrameWithMenuItemBinder());
            
            batch.RegisterController(()
                => new ListFrameWithCollectionViewBinder());

            batch.RegisterController(()
                => new ListFrameWithCarouselViewBinder());

            batch.RegisterController(()
                => new ListFrameWithLayoutBinder());

            // The item view-model binder and the fallback for unbindable views are registered
            // after the specific frame binders; how order affects matching depends on the
            // composition batch.
            batch.RegisterController(()
                => new ItemVMWithViewBinder());

            batch.RegisterController(()
                => new UnbindableViewBinder());

            batch.RegisterController(() 
                => new TextFrameWithMenuItemBinder());

            batch.RegisterController(()
                => new WebFrameWithWebViewBinder());

            batch.RegisterController(()
                => new RefreshViewWithRefreshableFrameBinder());
        }
    }
}
