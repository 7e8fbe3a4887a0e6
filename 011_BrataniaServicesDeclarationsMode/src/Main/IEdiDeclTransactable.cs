using System;
namespace Bratania.Services.Declarations.Model.Main
{
	/// <summary>
	/// A declarations object, identified by its InstanceId.
	/// </summary>
	public interface IEdiDeclTransactable
	{
		Guid InstanceId { get; }
	}
}
