using GarraVel;

namespace AppTemplateMaxi
{
	/// <summary>
	/// Shows one named view at a time; the request fails for an unknown name.
	/// </summary>
	public interface IViewManager
	{
		AsyncRequest LoadView(string name);
	}
}
