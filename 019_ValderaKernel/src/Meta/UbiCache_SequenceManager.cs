/*
 * Backs common counters with sequences of the sequence manager: the first use creates the sequence
 * from a value taken from UbiApplicationData and then removes that setting, and every allocation
 * commits the sequence at once. Without a sequence manager, allocation goes straight to
 * UbiApplicationData.
 */
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta
{
    /// <see cref="UbiCache"/>: partial class defintion
    public partial class UbiCache
    {
        #region SequenceObject support
        /// <summary>
        /// Locks this instance so two threads cannot create the same counter; an existing sequence
        /// is returned unchanged.
        /// </summary>
        public UbiSequenceObject InitCommonCounter(string sequenceName)
		{
			lock (this)
			{
				UbiSequenceObject result = _sequenceManager.GetSequenceByName(sequenceName);
				if (result != null)
				{
					return result;
				}

				// The stored value seeds the sequence, after which the setting is removed so the
				// sequence alone holds the counter.
				int initialValue = UbiApplicationData.AllocateCommonCounter(sequenceName);
				UbiApplicationData.RemoveCommonSettings(sequenceName);

				result = _sequenceManager.CreateSequence(sequenceName, initialValue);
				using (UbiSqlConnection cnx = this.AllocDbConnection())
				{
                    _sequenceManager.AddModifiedSequence(result);
					_sequenceManager.CommitModifiedSequences(cnx, _sequenceManager.PopModifiedSequences());
				}
				return result;
			}
		}

		/// <summary>
		/// Allocates one value and commits the sequence right away, one connection per call, so
		/// each value is persisted before it is returned.
		/// </summary>
		public object AllocateCommonCounter(string sequenceName)
		{
			if (_sequenceManager == null)
			{
				return UbiApplicationData.AllocateCommonCounter(sequenceName);
			}

			UbiSequenceObject seq = _sequenceManager.GetSequenceByName(sequenceName);
			if (seq == null)
			{
				seq = InitCommonCounter(sequenceName);
			}

			object result = seq.AllocateValue();

			using (UbiSqlConnection cnx = this.AllocDbConnection())
			{
                _sequenceManager.AddModifiedSequence(seq);
                _sequenceManager.CommitModifiedSequences(cnx, _sequenceManager.PopModifiedSequences());
			}
			return result;
		}
		#endregion
    }
}
