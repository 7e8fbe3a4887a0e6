using Valdera.Kernel.Core;

namespace Bratania.Services.Declarations.Desktop
{
	/// <summary>
	/// Errors of the VAT form.
	/// </summary>
	internal static class EdiTvaErrManager
	{
		/// <summary>
		/// Stops the operation with that message.
		/// </summary>
		internal static void FailOSErr(string message)
		{
			throw new UbiException(message);
		}
	}
}
