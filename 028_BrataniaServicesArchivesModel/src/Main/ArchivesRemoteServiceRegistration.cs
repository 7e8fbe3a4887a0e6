namespace Bratania.Services.Archives.Model.Main
{
	/// <summary>
	/// Where the archives service is registered for .NET Remoting: its TCP port and its name.
	/// </summary>
	public static class ArchivesRemoteServiceRegistration
	{
		public const int DefaultPort = 8151;
		public const string ServiceName = "ArchivesRemoteService";
	}
}
