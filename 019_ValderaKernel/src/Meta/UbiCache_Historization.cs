/*
 * Turns historization support on for the cache and keeps the validity time used for history
 * ranges. PurgeHistory deletes, across every historizing factory, the historized objects whose
 * HISTORY_MaxTime is at or before the given time, submitting all deletions together and collecting
 * errors in one container.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta
{
    /// <see cref="UbiCache"/>: partial class defintion
    public partial class UbiCache
    {
        /// <summary>
        /// Off until EnableHistorizationSupport; there is no way here to turn it off again.
        /// </summary>
        private bool _supportHistorization = false;
        private UbiTimestamp _historyValidityTime;

        public bool BizlogSupportsHistorization
        {
            get { return _supportHistorization; }
        }

        public void EnableHistorizationSupport()
        {
            _supportHistorization = true;
        }

        public string GetSqlHistoryRangeString(SbfSqlParametrizedStatement pFilter = null)
        {
            return SbfSqlBuilder.GetSqlHistoryRangeString(this, pFilter);
        }

        /// <summary>
        /// Lazily defaults to today at local midnight, via DateTime.Today; a setter value replaces
        /// it.
        /// </summary>
        public UbiTimestamp HistoryValidityTime
        {
            get
            {
                if (this._historyValidityTime == null)
                {
                    this._historyValidityTime = new UbiTimestamp(System.DateTime.Today);
                }
                return _historyValidityTime;
            }

            set
            {
                _historyValidityTime = value;
            }
        }

        /// <summary>
        /// When historization is disabled, a single error is returned and nothing is deleted.
        /// </summary>
        public UbiErrorContainer PurgeHistory(UbiTimestamp firstValidityTimeToPurge)
        {
            UbiErrorContainer errors = new UbiErrorContainer();
            if (!BizlogSupportsHistorization)
            {
                errors.AddError(null, null, World.ErrorMessageProvider.HistorizationIsDisabled);
                return errors;
            }
            UbiObjectBuilder builder = new UbiObjectBuilder(this.MainManager);
            using (var context = SbfContext.FromLazyScopeEvaluator())
            {
                foreach (UbiDomain domain in this.World.Domains)
                {
                    UbiBaseObject.Factory fact = domain as UbiBaseObject.Factory;
                    if (fact != null && fact.BizlogSupportsHistorization)
                    {
                        foreach (UbiHistorizedObject.Factory historizedObjectsFactory in fact.HistorizedObjectFactories)
                        {
                            // Filters with an expression that compares HISTORY_MaxTime with the
                            // canonical string of the given timestamp.
                            var instances = this.QueryInstances(historizedObjectsFactory, "HISTORY_MaxTime <= timestamp(" + firstValidityTimeToPurge.ToCanonicalString() + ")");

                            foreach (UbiBaseObject obj in instances)
                            {
                                // Deletions are only queued on the builder; nothing is written
                                // before Submit.
                                builder.Delete(context, obj, true);
                            }
                        }
                    }
                }
            }
            // One submission for every deletion, with errors collected in the returned container.
            builder.Submit(errors, true);
            return errors;
        }
    }
}
