using System;
namespace Bratania.Services.Archives.Model.Archive
{
	/// <summary>
	/// Pourquoi le service des archives a échoué.
	/// </summary>
	public enum ArchiveExceptionErrorEnum
	{
		PortalError,
		DownloadException
	}

	/// <summary>
	/// Une erreur du service des archives, avec sa raison.
	/// </summary>
	[Serializable]
	public class ArchiveException : Exception
	{
		public ArchiveException( ArchiveExceptionErrorEnum error, string message )
			: base( message )
		{
			Error = error;
		}

		public ArchiveException( ArchiveExceptionErrorEnum error, string message, Exception innerException )
			: base( message, innerException )
		{
			Error = error;
		}

		public ArchiveExceptionErrorEnum Error { get; private set; }
	}
}
