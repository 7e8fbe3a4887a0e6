using System;
using System.Configuration;
using Valdera.Kernel.Core;

namespace Bratania.Shell.Bizlog.Main
{
	/// <summary>
	/// The preferences of the shell: the SMTP server that mails the notifications (host or
	/// host:port), whether an archive takes every file of its source folder, and the common
	/// folder of the installation. They start from the application settings
	/// ("Bratania.MailerSmtpHost", "Bratania.ArchiveGravureAllFiles").
	/// </summary>
	public static class BrataniaPreferences
	{
		public static string MailerSmtpHost { get; set; } = ConfigurationManager.AppSettings["Bratania.MailerSmtpHost"];

		public static bool ArchiveGravureAllFiles { get; set; } = String.Equals(ConfigurationManager.AppSettings["Bratania.ArchiveGravureAllFiles"], "true", StringComparison.OrdinalIgnoreCase);

		public static string CommonFolder
		{
			get { return UbiApplicationData.CommonFolder; }
		}
	}
}
