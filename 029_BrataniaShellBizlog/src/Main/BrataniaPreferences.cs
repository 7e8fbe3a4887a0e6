using System;
using System.IO;
using Valdera.Kernel.Core;

namespace Bratania.Shell.Bizlog.Main
{
	/// <summary>
	/// The preferences of the shell. The user's own (Settings) are kept in Bratania\Preferences.xml
	/// under the user's application data.
	/// </summary>
	public static class BrataniaPreferences
	{
		private static readonly UbiApplicationSettings _settings = new UbiApplicationSettings(
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Bratania"), "Preferences.xml");

		public static UbiApplicationSettings Settings
		{
			get { return _settings; }
		}
	}
}
