/*
 * Registers factories for the two map binders with the composition batch, each call supplying a
 * new binder instance.
 */
using SolmeTix.MAUI.Presentation;
using SolmeTix.MAUI.Presentation.Bindings;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Maps;

namespace SolmeTix
{
  public class PresentationMapsModule : Module
  {
    public override void RegisterServices (ICompositionBatch batch) 
    {
      batch.RegisterController(() => new MapFrameWithMapBinder());
      batch.RegisterController(() => new MapFrameUserLocationBinder());
    }
  }
}
