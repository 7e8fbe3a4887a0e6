using System;
using System.Runtime.Serialization;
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

		/// <summary>
		/// L'erreur passe d'un processus à l'autre (agent distant) avec sa raison.
		/// </summary>
		protected ArchiveException( SerializationInfo info, StreamingContext context )
			: base( info, context )
		{
			Error = (ArchiveExceptionErrorEnum)info.GetValue( "Error", typeof( ArchiveExceptionErrorEnum ) );
		}

		public override void GetObjectData( SerializationInfo info, StreamingContext context )
		{
			base.GetObjectData( info, context );
			info.AddValue( "Error", Error );
		}

		public ArchiveExceptionErrorEnum Error { get; private set; }
	}
}
