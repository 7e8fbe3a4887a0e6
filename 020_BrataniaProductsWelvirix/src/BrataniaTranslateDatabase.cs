/*
 * Copies a database from a source connection to a target connection through a DbRepDatabaseProcess
 * and adjusts the data on the way. The process's events print progress to the console.
 * CreationHandler changes the type of selected columns, and TransformValue replaces typographic
 * apostrophes in string values. Errors gather in a container during Execute and are thrown
 * together only once the whole run has ended.
 */
using System;
using System.Collections.Generic;
using Sage.Common.Tools.Meta;
using Sage.Common.Tools.Proxy.Meta;
using Tools.DbReplication;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Services;
using Valdera.Kernel.Sql;

namespace Bratania.Products.Welvirix
{
	/// <title>BrataniaTranslateDatabase</title>
	/// <summary>
	/// Classe de transformation des bdd des modèles naissant de WelvirixV5
	/// </summary>
	internal class BrataniaTranslateDatabase : IDbRepValueTransformationHandler
    {
		#region Fonctions publiques

        public void Translate(SbfSqlConnectionInfo srcCnxInfo,SbfSqlConnectionInfo targetCnxInfo)
        {
			UbiErrorContainer errorContainer=new UbiErrorContainer();
            DbRepDatabaseProcess process=new DbRepDatabaseProcess(srcCnxInfo, targetCnxInfo);
            // The handlers and the two hooks must all be set before Execute, since they act while
            // the replication runs.
            process.EnterReplication+=new DbRepFactoryProcess.EnterReplicationHandler(p_EnterReplication);
            process.LeaveReplication+=new DbRepFactoryProcess.LeaveReplicationHandler(_leaveReplication);
            process.ErrorReplication+=new DbRepFactoryProcess.ErrorReplicationHandler(_errorReplication);
			process.DynamicCreationHandler=new CreationHandler();
			process.ValueTransformationHandler=this;
			process.Execute(errorContainer);
			// Execute reports failures into errorContainer, so a failed run surfaces only here, as
			// a single exception.
			if (!errorContainer.IsAccepted())
				throw errorContainer.ToException();
		}
		#endregion
		#region Fonctions privées
		/// <summary>
		/// Evenement déclenché avant l'execution de la replication sur une table
		/// </summary>
		/// <param name="factory"></param>
		/// <param name="processValue"></param>
		private void p_EnterReplication(Valdera.Kernel.Meta.UbiBaseObject.Factory factory, int processValue)
        {
			_enterReplication(factory);
        }

		private static void _enterReplication(UbiBaseObject.Factory factory)
		{
			// A source whose UbiInformation table has fewer than three columns is rejected by
			// throwing before that table is replicated.
			if (factory.Name=="UbiInformation" && factory.TableColumns.Length<3)
				throw new System.Exception("Base trop ancienne");
            Console.WriteLine(">>>>> " + factory);
        }

		private static void _leaveReplication(UbiBaseObject.Factory factory, int replicatedRowsCount, double durationInMillis)
		{
			Console.WriteLine("<<<<< " + factory + " : " + replicatedRowsCount + "" +
                                " rows (" + durationInMillis + "ms)");
        }

		private static void _errorReplication(UbiBaseObject.Factory factory, string errorMessage)
		{
			Console.WriteLine("   Error on factory " + factory + " : " + errorMessage);
        }
		#endregion
		#region IDbRepValueTransformationHandler Membres

		public void TransformValue(UbiBaseObject.Factory factory, UbiProperty property, ref object val)
		{
			if (val is String)
			{
				string s=(string) val;
				// Only strings containing the curly apostrophe are rewritten, and val is
				// reassigned only then. Null and non-string values pass through unchanged.
				if (s.IndexOf('’')!=-1)
				{
					s=s.Replace('’', '\'');
					val=s;
				}
			}
		}
		#endregion
		#region classe CreationHandler
		class CreationHandler : SbfSqlConnectionInfo.IDynamicFactoryCreationHandler
		{
            /// <summary>
            /// Keys are "Table.Column" and are matched exactly by List.Contains. For example, table
            /// EdiDeclaration with column PeriodEnd builds "EdiDeclaration.PeriodEnd", which is in
            /// this list.
            /// </summary>
            private System.Collections.Generic.List<string> _datesToSwap = new List<string>(new string[]{
					"EdiStatusDetail.PeriodBegin",
					"EdiStatusDetail.PeriodEnd",
					"BkCertificatX509.ExpireDate",
					"BkCertificatX509.NotBefore",
					"BrataniaEventLog.CreationDate",
					"BrataniaLogin.ExpirationDate",
					"BrataniaXslTransform.ExpirationDate",
					"EdiDeclaration.PeriodBegin",
					"EdiDeclaration.PeriodEnd",
					"EdiFactDocumentCommercial.Date",
					"EdiFactInvoice.DateInvoice"
			});

		    /// <summary>
		    /// Memo columns listed here keep their memo type; every other memo column becomes a
		    /// 1024-length string.
		    /// </summary>
		    private System.Collections.Generic.List<string> _memoNotToSwap = new List<string>(new string[]{
					"Archive.Commentaire",
					"Archive.SourceArchive",
					"Archive.TargetArchive",
					"ArchiveSummaryItem.Label",
					"ApplicationLaunch.ArchiveFolder"
				}
		              );
		    #region IDynamicFactoryCreationHandler membres

			public UbiProperty CreateProperty(UbiBaseObject.Factory factory, SbfSqlDialect.ColumnSchema sqlColumn)
			{
				// Memo columns are converted unless they are excluded, whereas timestamp columns
				// are converted to dates only when they are listed.
				if (sqlColumn.Domain is Valdera.Kernel.Core.UbiMemo.Domain)
				{
					string code = sqlColumn.Table.Name + "." + sqlColumn.Name;
					if (!_memoNotToSwap.Contains(code))
					{
						UbiLog.Debug(code + " : UbiMemo transféré en tableau de 1024");
						return new UbiProperty(factory, sqlColumn.Name, UbiString.Domain.Make(1024));
					}
				}
				else if (sqlColumn.Domain is UbiTimestamp.Domain)
				{
					string code = sqlColumn.Table.Name + "." + sqlColumn.Name;
					if (_datesToSwap.Contains(code))
					{
						UbiLog.Debug(code + " : UbiTimeStamp transferé en UbiDate");
						return new UbiProperty(factory, sqlColumn.Name, UbiDate.DefaultDomain);
					}
				}
				// Null is returned when no rule matches the column's type and name.
				return null;
			}
			#endregion
		}
		#endregion
	}
}
