using System;
using System.Configuration;
using System.IO;
using Valdera.Kernel.Core;

namespace Bratania.Shell.Bizlog.Main
{
	/// <summary>
	/// The preferences of the shell: the SMTP server that mails the notifications (host or
	/// host:port), whether an archive takes every file of its source folder, and the common
	/// folder of the installation. They start from the application settings
	/// ("Bratania.MailerSmtpHost", "Bratania.ArchiveGravureAllFiles"). The user's own (Settings)
	/// are kept in Bratania\Preferences.xml under the user's application data.
	/// </summary>
	public static class BrataniaPreferences
	{
		private static readonly UbiApplicationSettings _settings = new UbiApplicationSettings(
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Bratania"), "Preferences.xml");

		public static UbiApplicationSettings Settings
		{
			get { return _settings; }
		}

		public static string MailerSmtpHost { get; set; } = ConfigurationManager.AppSettings["Bratania.MailerSmtpHost"];

		public static bool ArchiveGravureAllFiles { get; set; } = String.Equals(ConfigurationManager.AppSettings["Bratania.ArchiveGravureAllFiles"], "true", StringComparison.OrdinalIgnoreCase);

		public static string CommonFolder
		{
			get { return UbiApplicationData.CommonFolder; }
		}
	}
}
