using Bratania.Shell.Model.Services;

namespace Bratania.Shell.Bizlog.Services
{
	/// <summary>
	/// The capabilities of the installed product, which the product sets when it starts.
	/// </summary>
	public static class ServiceCapabilities
	{
		public static BrataniaServiceCapabilities Instance { get; set; }
	}
}
