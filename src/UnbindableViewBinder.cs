/*
 * Does nothing on bind; on unbind it calls the view's own Unbind first.
 */
namespace SolmeTix
{
	public class UnbindableViewBinder : BindingController<IUnbindable, object>
	{
		protected override void Bind()
		{
		}

		protected override void Unbind()
		{
			View.Unbind();
			base.Unbind();
		}
	}
}
