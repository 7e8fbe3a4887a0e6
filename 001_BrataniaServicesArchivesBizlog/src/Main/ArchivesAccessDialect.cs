/*
 * Gives the archives module a single, lazily built access dialect over an Access database file in
 * the shared application data folder. On first construction, an empty template database is copied
 * there under the product file name, unless that file already exists. The Url exposes that path to
 * OleDb. SetProductFileName only takes effect if called before Instance is first read.
 */
using System.IO;

using System.Data.Common;
using System.Data.OleDb;

using System.Windows.Forms;

using Valdera.Kernel.Core;
using Valdera.Desktop.Forms;
using Valdera.Kernel.Annoter ;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Stream;

using Sage.Common.Syracuse.Data.Schemas;
using Sage.Bratania.Shell.Model;
using Sage.Bratania.Shell.Kernel;
using Bratania.Services.Archives.Model.Sys;


namespace Bratania.Services.Archives.Bizlog.Main
{
	public sealed class ArchivesAccessDialect : SbfAccessDialect
	{
		private static string _productFileName = "Archives";
		private static ArchivesAccessDialect _instance = null;

		private ArchivesAccessDialect() : base("ArchivesAccessDialect", false)
		{
			InitAccessDatabase();
		}

		public static ArchivesAccessDialect Instance
		{
			get
			{
				if (_instance == null)
					_instance = new ArchivesAccessDialect();
				return _instance;
			}
		}

		public void InitAccessDatabase()
		{
			//// Copie de la base modèle dans le dossier commun pour être ouverte par le dialecte d'accès 
			string _srcMdb = UbiApplicationData.InstallationFolder + "\\Templates\\Empty.mdb";
			// With the default name, the target is CommonFolder\Archives.mdb.
			_destMdb = UbiApplicationData.CommonFolder + @"\" + _productFileName + ".mdb";
			// An existing database is kept, so data already stored there survives later starts.
			if (!File.Exists(_destMdb))
			{
				System.IO.Directory.CreateDirectory(UbiApplicationData.CommonFolder);
				File.Copy(_srcMdb, _destMdb); 
				// File.Copy keeps the template's attributes, so this clears any read-only flag
				// before the file is opened for writing.
				File.SetAttributes(_destMdb, FileAttributes.Normal);
			}
		}

		public override string Url
		{
			get
			{
				return "OleDb:Data Source=" + _destMdb;
			}
		}

		public override string Login
		{
			get
			{
				return "";
			}
		}

		public override string Password
		{
			get
			{
				return "<database-password>";
			}
		}

		private string _destMdb;

		/// <summary>
		/// The name is read only in the constructor, so a change after the singleton exists does
		/// not move its database.
		/// </summary>
		public static void SetProductFileName(string productFileName)
		{
			_productFileName = productFileName;
		}
	}
}
