namespace Valdaza.Kernel.Core.Style
{
    using System.IO;

    using Valdaza.Kernel.Core.FileManager;
    using Valdaza.Kernel.Core.Server;
    using Valdera.Kernel.Collections;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.IO;

    /// <summary>
    /// Manage themes and skins. If you want to manage skins, you must see the theme first.
    /// </summary>
    public sealed class ValdazaThemeManager : UbiScriptable
    {
        /// <summary>For themeSettings.xml file</summary>
        private static readonly string _settingsName = "themeSettings.xml";

        /// <summary>The theme name where the Theme and Skin come from.</summary>
        private static readonly string _copyFromThemeName = "CopyFromThemeName";

        /// <summary>The theme name where the Skin come from.</summary>
        private static readonly string _copyFromThemeColor = "CopyFromThemeColor";

        /// <summary>
        /// Give the master theme directory in master register.
        /// </summary>
        /// <param name="site">site</param>
        /// <returns>the master register theme directory or <code>null</code> in error case</returns>
        public static string GetMasterThemesDir(ValdazaSite site)
        {
            var fileManager = (site == null) ? null : site.ResourceManager.FileManager;

            if (fileManager == null) return null;

            // When this entry is registered, the themes directory is its path cut at the last
            // FileManager.BSc, that is, its parent directory.
            var themesPath = fileManager.GetRegisterLocalPath("_global#map#ThemesResources");

            if (themesPath != null)
            {
                var indexOfDir = themesPath.LastIndexOf(FileManager.BSc);

                return UbiString.SubString(themesPath, 0, indexOfDir);
            }
            var globalDir = fileManager.GetRegisterLocalPath("_global");

            if (globalDir == null)
            {
                // With neither ThemesResources nor _global registered there is no fallback, so
                // this throws instead of returning null as the null site and missing FileManager
                // cases do.
                throw new UbiException("internal error : no _global directory registered");
            }

            return globalDir + FileManager.BSc + FileManager.DIR_THEMES;
        }

        /// <summary>
        /// Give the current site theme directory in work register of the site.
        /// </summary>
        /// <param name="site">site</param>
        /// <returns>the current site theme directory or <code>null</code> in error case</returns>
        public static string GetSiteThemesDir(ValdazaSite site)
        {
            // A null site, no FileManager or no work entry all give null; the listing methods in
            // this class skip a null directory.
            if (site == null) return null;

            var siteName = site.SiteName;
            var fileManager = site.ResourceManager.FileManager;

            if (fileManager == null) return null;

            // The register key is the site name plus "#work"; for example site "shop" reads
            // "shop#work".
            var siteLocalPath = fileManager.GetRegisterLocalPath(siteName + "#work");

            if (siteLocalPath == null)
            {
                UbiLog.Debug("missing work directory for site : " + siteName);
                return null;
            }

            return siteLocalPath + FileManager.BSc + FileManager.DIR_THEMES;
        }

        /// <summary>
        /// Give the current site upload theme directory in work register of the site.
        /// </summary>
        /// <param name="site">site</param>
        /// <returns>the current site upload theme directory or <code>null</code> in error case</returns>
        public static string GetSiteThemesUploadDir(ValdazaSite site)
        {
            if (site == null) return null;

            var siteName = site.SiteName;
            var fileManager = site.ResourceManager.FileManager;

            if (fileManager == null) return null;

            var siteLocalPath = fileManager.GetRegisterLocalPath(siteName + "#work");

            if (siteLocalPath == null)
            {
                UbiLog.Debug("missing work directory for site : " + siteName);
                return null;
            }

            // Layout: work dir, upload dir, the directory name for the site's master key, then the
            // themes dir, joined with FileManager.BSc.
            return siteLocalPath + FileManager.BSc + FileManager.DIR_UPLOAD +
                   FileManager.BSc +
                   FileManager.ValdazaDirectory(site.MasterKey) + FileManager.BSc
                   + FileManager.DIR_THEMES;
        }

        /// <summary>
        /// Give all theme available
        /// </summary>
        /// <param name="site">site</param>
        /// <returns>the thems collections</returns>
        public static UbiCollection GetAllThemes(ValdazaSite site)
        {
            UbiList<string> themes = UbiString.DefaultDomain.NewCollection();

            // Order is master, site, then upload. Site and upload themes count only when they
            // contain a .valdaza file; master themes are not filtered.
            GetThemesInDir(themes, GetMasterThemesDir(site));
            GetThemesInDir(themes, GetSiteThemesDir(site), true);
            GetThemesInDir(themes, GetSiteThemesUploadDir(site), true);

            return themes.Freeze();
        }

        /// <summary>
        /// Give all master theme available
        /// </summary>
        /// <param name="site">site</param>
        /// <returns>the thems collections</returns>
        public static UbiCollection GetMasterThemes(ValdazaSite site)
        {
            UbiList<string> themes = UbiString.DefaultDomain.NewCollection();

            GetThemesInDir(themes, GetMasterThemesDir(site));

            return themes.Freeze();
        }

        /// <summary>
        /// Give all site theme available
        /// </summary>
        /// <param name="site">site</param>
        /// <returns>the thems collections</returns>
        public static UbiCollection GetSiteThemes(ValdazaSite site)
        {
            UbiList<string> themes = UbiString.DefaultDomain.NewCollection();

            GetThemesInDir(themes, GetSiteThemesDir(site), true);
            GetThemesInDir(themes, GetSiteThemesUploadDir(site), true);

            return themes.Freeze();
        }

        /// <summary>
        /// Give all site theme available
        /// </summary>
        /// <param name="site">site</param>
        /// <returns>the thems collections</returns>
        public static UbiCollection GetSiteThemesLowerCase(ValdazaSite site)
        {
            UbiList<string> themes = UbiString.DefaultDomain.NewCollection();

            // The final true lower-cases every theme name before it is added.
            GetThemesInDir(themes, GetSiteThemesDir(site), true, true);
            GetThemesInDir(themes, GetSiteThemesUploadDir(site), true, true);

            return themes.Freeze();
        }

        /// <summary>
        /// Give the site theme available
        /// </summary>
        /// <param name="site">site</param>
        /// <param name="themeName">the name of theme</param>
        /// <returns>the thems collections</returns>
        public static UbiCollection GetAllThemeColors(ValdazaSite site, string themeName)
        {
            UbiList<string> themes = UbiString.DefaultDomain.NewCollection();

            // Unlike theme listing, no color directory is filtered for .valdaza files, in any of
            // the three sources.
            GetThemeColorsInDir(themes, GetMasterThemesDir(site), themeName);
            GetThemeColorsInDir(themes, GetSiteThemesDir(site), themeName);
            GetThemeColorsInDir(themes, GetSiteThemesUploadDir(site), themeName);

            return themes.Freeze();
        }

        /// <summary>
        /// Give the theme colors available
        /// </summary>
        /// <param name="site">site</param>
        /// <param name="themeName">the name of theme</param>
        /// <returns>the thems colors</returns>
        public static UbiCollection GetMasterThemeColors(ValdazaSite site, string themeName)
        {
            UbiList<string> themes = UbiString.DefaultDomain.NewCollection();

            GetThemeColorsInDir(themes, GetMasterThemesDir(site), themeName);

            return themes.Freeze();
        }

        /// <summary>
        /// Give the theme colors available
        /// </summary>
        /// <param name="site">site</param>
        /// <param name="themeName">the name of theme</param>
        /// <returns>the thems colors</returns>
        public static UbiCollection GetSiteThemeColors(ValdazaSite site, string themeName)
        {
            UbiList<string> themes = UbiString.DefaultDomain.NewCollection();

            GetThemeColorsInDir(themes, GetSiteThemesDir(site), themeName);
            GetThemeColorsInDir(themes, GetSiteThemesUploadDir(site), themeName);

            return themes.Freeze();
        }

        /// <summary>
        /// Give the theme colors available
        /// </summary>
        /// <param name="site">site</param>
        /// <param name="themeName">the name of theme</param>
        /// <returns>the thems colors</returns>
        public static UbiCollection GetSiteThemeColorsLowerCase(ValdazaSite site, string themeName)
        {
            UbiList<string> themes = UbiString.DefaultDomain.NewCollection();

            GetThemeColorsInDir(themes, GetSiteThemesDir(site), themeName, true);
            GetThemeColorsInDir(themes, GetSiteThemesUploadDir(site), themeName, true);

            return themes.Freeze();
        }

        /// <summary>
        /// Give all theme available in a themeSiteDir
        /// </summary>
        /// <param name="result">result</param>
        /// <param name="themeSiteDir">site directory</param>
        public static void GetThemesInDir(UbiCollection result, string themeSiteDir)
        {
            GetThemesInDir(result, themeSiteDir, false, false);
        }

        /// <summary>
        /// Give all theme available in a themeSiteDir
        /// </summary>
        /// <param name="result">result</param>
        /// <param name="themeSiteDir">site directory</param>
        /// <param name="isCustom">take only the theme where .valdaza files exist</param>
        public static void GetThemesInDir(UbiCollection result, string themeSiteDir, bool isCustom)
        {
            GetThemesInDir(result, themeSiteDir, isCustom, false);
        }

        /// <summary>
        /// Give all theme available in a themeSiteDir
        /// </summary>
        /// <param name="result">result</param>
        /// <param name="themeSiteDir">site directory</param>
        /// <param name="isCustom">take only the theme where .valdaza files exist</param>
        /// <param name="convToLower">convert the theme to lower case</param>
        public static void GetThemesInDir(UbiCollection result, string themeSiteDir, bool isCustom, bool convToLower)
        {
            if (themeSiteDir == null) return;

            // Themes are the subdirectories of the resources dir under the given themes dir. A
            // null or missing dir leaves result unchanged.
            var themeDir = new DirectoryInfo(themeSiteDir + FileManager.BSc + FileManager.DIR_RESOURCES);

            if (!themeDir.Exists) return;

            var scanned = themeDir.GetDirectories();

            for (var i = 0; i < scanned.Length; ++i)
            {
                var name = scanned[i].Name;

                // Version-control folders are never reported as themes; the test ignores case, so
                // "CVS" is skipped too.
                if (name.ToLower().Equals("cvs") || name.ToLower().Equals("_svn") || name.ToLower().Equals(".svn")) continue;

                // With isCustom, a theme is kept only if UbiFile.DirectoryContainsFile reports a
                // .valdaza file in it.
                if (isCustom && !UbiFile.DirectoryContainsFile(scanned[i], ".valdaza")) continue;

                if (convToLower) result.AddOrReplaceObject(name.ToLower());
                else result.AddOrReplaceObject(name);
            }
        }

        /// <summary>
        /// Give all theme color available in a themeSiteDir
        /// </summary>
        /// <param name="result">result</param>
        /// <param name="themeDir">theme directory</param>
        /// <param name="themeName">the name of theme</param>
        public static void GetThemeColorsInDir(UbiCollection result, string themeDir, string themeName)
        {
            GetThemeColorsInDir(result, themeDir, themeName, false);
        }

        /// <summary>
        /// Give the color theme for a site.
        /// </summary>
        /// <param name="result">result</param>
        /// <param name="themeDir">theme directory</param>
        /// <param name="themeName">the name of theme</param>
        /// <param name="convertToLower">True to convert to label to lower case.</param>
        public static void GetThemeColorsInDir(UbiCollection result, string themeDir, string themeName, bool convertToLower)
        {
            if (themeDir == null) return;

            // Colors are the subdirectories of resources/<themeName>; themeName is joined exactly
            // as given.
            var themeDir2 = new DirectoryInfo(themeDir + FileManager.BSc + FileManager.DIR_RESOURCES + FileManager.BSc + themeName);

            if (!themeDir2.Exists) return;

            foreach (DirectoryInfo dir in themeDir2.GetDirectories())
            {
                var name = dir.Name;

                // The "default" folder and version-control folders are never listed as colors, in
                // any letter case.
                if (name.ToLower().Equals("default") || name.ToLower().Equals("cvs") || name.ToLower().Equals("_svn") || name.ToLower().Equals(".svn")) continue;

                if (convertToLower) result.AddOrReplaceObject(name.ToLower());
                else result.AddOrReplaceObject(name);
            }
        }

        /// <summary>
        /// Tell if the color is a skin of the theme.
        /// </summary>
        /// <param name="color">the color</param>
        /// <param name="theme">the theme</param>
        /// <returns>True if it's a skin.</returns>
        public static bool IsColorOfSkin(string color, string theme)
        {
            // theme is a directory path here, not a theme name. Each subdirectory name is compared
            // to color ignoring case. A null theme gives false; GetDirectories throws if the
            // directory does not exist.
            if (theme == null) return (false);

            var currThemeDir = new DirectoryInfo(theme);

            foreach (var dir in currThemeDir.GetDirectories())
            {
                if (dir.Name.ToLower().Equals(color.ToLower()))
                    return true;
            }

            return (false);
        }

        /// <summary>
        /// Tell if the theme exist int the register master.
        /// </summary>
        /// <param name="site">site</param>
        /// <param name="themeName">the theme</param>
        /// <returns>True if it's in register master.</returns>
        public static bool IsMasterTheme(ValdazaSite site, string themeName)
        {
            // Compared ignoring case against master themes only; the master list is read from disk
            // again on each call.
            if (themeName == null) return (false);

            var themeLowerCase = themeName.ToLower();
            var enumerator = GetMasterThemes(site).GetEnumerator();

            while (enumerator.MoveNext())
            {
                var lowerCase = ((string)enumerator.Current).ToLower();

                if (themeLowerCase.Equals(lowerCase)) return (true);
            }

            return (false);
        }

        /// <summary>
        /// Copy the setting of a theme.
        /// </summary>
        /// <param name="site">the site of the master theme</param>
        /// <param name="themeName">the name of the theme name</param>
        /// <param name="themeColor">the theme color where setting are coppied</param>
        /// <param name="themeNameFrom">the name of the theme name source</param>
        /// <param name="themeColorFrom">the theme color source</param>
        public static void CreateThemeSettings(ValdazaSite site, string themeName, string themeColor, string themeNameFrom, string themeColorFrom)
        {
            CreateThemeSettings(GetSiteThemesDir(site), themeName, themeColor, themeNameFrom, themeColorFrom);
        }

        /// <summary>
        /// Copy the setting of a theme.
        /// </summary>
        /// <param name="siteThemeDir">the site and the master theme where the settings plugin come from</param>
        /// <param name="themeName">the name of the theme name</param>
        /// <param name="themeColor">the theme color where setting are coppied</param>
        /// <param name="themeNameFrom">the name of the theme name source</param>
        /// <param name="themeColorFrom">the theme color source</param>
        public static void CreateThemeSettings(string siteThemeDir, string themeName, string themeColor, string themeNameFrom, string themeColorFrom)
        {
            // Without a site themes dir nothing is written.
            if (siteThemeDir == null) return;

            // Settings are kept in themeSettings.xml in resources/<themeName>/<themeColor> under
            // the site themes dir, recording the theme and color this one was copied from.
            var settings = new UbiApplicationSettings(siteThemeDir + FileManager.BSc + FileManager.DIR_RESOURCES + FileManager.BSc + themeName + FileManager.BSc + themeColor, _settingsName);

            settings.SetStringValue(_copyFromThemeName, themeNameFrom);
            settings.SetStringValue(_copyFromThemeColor, themeColorFrom);
        }

        /// <summary>
        /// Get the settings of a theme. If a settings are found, the value come from master theme.
        /// </summary>
        /// <param name="site">the site of the master theme</param>
        /// <param name="themeName">the name of the theme name</param>
        /// <param name="themeColor">the theme color where setting are read.</param>
        /// <returns>the settings, never <code>null</code></returns>
        public static string[] GetThemeSettings(ValdazaSite site, string themeName, string themeColor)
        {
            return GetThemeSettings(GetSiteThemesDir(site), themeName, themeColor);
        }

        /// <summary>
        /// Get the settings of a theme.
        /// </summary>
        /// <param name="siteThemeDir">the site of the master theme</param>
        /// <param name="themeName">the name of the theme name</param>
        /// <param name="themeColor">the theme color where setting are read.</param>
        /// <returns>the settings, never <code>null</code></returns>
        public static string[] GetThemeSettings(string siteThemeDir, string themeName, string themeColor)
        {
            // Always two entries: [0] theme name, [1] color.
            var themeSettings = new string[2];

            if (siteThemeDir == null)
            {
                // With no site themes dir the inputs are echoed back, e.g. ("blue", "dark")
                // returns the same pair.
                themeSettings[0] = themeName;
                themeSettings[1] = themeColor;
                return themeSettings;
            }

            var settings = new UbiApplicationSettings(siteThemeDir + FileManager.BSc + FileManager.DIR_RESOURCES + FileManager.BSc + themeName + FileManager.BSc + themeColor, _settingsName);

            // Read from the settings file; a missing value comes back as empty text, not as the
            // input name or color.
            themeSettings[0] = settings.GetStringValue(_copyFromThemeName, "");
            themeSettings[1] = settings.GetStringValue(_copyFromThemeColor, "");

            return themeSettings;
        }
    }
}
