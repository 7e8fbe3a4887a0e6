using Sage.Common.Tools.Configuration;
namespace Bratania.Services.Archives.Model.Main
{
	/// <summary>
	/// Where the archives service is registered for .NET Remoting: its TCP port (the setting
	/// "Archives.RemotingPort", 8151 when it is not set) and its name.
	/// </summary>
	public static class ArchivesRemoteServiceRegistration
	{
		public const string PortSetting = "Archives.RemotingPort";

		public static int DefaultPort
		{
			get { return SctConfiguration.GetIntValue( PortSetting, 8151 ); }
		}

		public const string ServiceName = "ArchivesRemoteService";
	}
}
