/*
 * Keeps the named counters of one cache. The first lookup or addition reads every row of the
 * sequence table into a dictionary keyed by name. Lookups, additions and the list of modified
 * sequences all share one lock, so the table is read once even when first calls run concurrently.
 * Callers mark a sequence with AddModifiedSequence, take the pending list with
 * PopModifiedSequences, and pass it with a connection they own to CommitModifiedSequences. That
 * method updates rows already stored and inserts the others.
 */
using System.Collections.Generic;
using System.Data;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta.Information;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Keeps the sequences of a cache. They are read from the UbiSequence table on first use and
    /// stay in memory (they survive invalidations); changed ones are written back by
    /// CommitModifiedSequences.
    /// </summary>
    public class UbiSequenceManagerObject : UbiManagerObject
    {
        /// <summary>
        /// Factory of the sequence manager, with the factory of the sequences.
        /// </summary>
        public sealed new class Factory : UbiManagerObject.Factory, ISbfSystemFactory
        {
            /// <summary>
            /// The factory builds its sequence factory once, so every manager it creates uses the
            /// same table description.
            /// </summary>
            internal Factory(UbiBaseWorld world)
                : base(world, typeof(UbiSequenceManagerObject), "UbiSequenceManager")
            {
                SequenceFactory = new UbiSequenceObject.Factory(world);
            }

            public UbiSequenceObject.Factory SequenceFactory { get; private set; }

            public override UbiBaseObject NewInstance(UbiMainManager mainManager)
            {
                return new UbiSequenceManagerObject(this, mainManager);
            }
        }

        /// <summary>
        /// Guards the dictionary and the modified list; each sequence also locks on itself for its
        /// value.
        /// </summary>
        private readonly object _syncRoot = new object();
        /// <summary>
        /// Null until first use, when ReadSequences fills it.
        /// </summary>
        private Dictionary<string, UbiSequenceObject> _sequences;
        private UbiArrayList _modifiedSequences = new UbiArrayList();

        private UbiSequenceManagerObject(Factory factory, UbiMainManager mainManager)
            : base(factory, mainManager)
        {
        }

        public UbiSequenceObject.Factory SequenceFactory
        {
            get { return ((Factory)GetFactory()).SequenceFactory; }
        }

        /// <summary>
        /// The sequence of that name, or null.
        /// </summary>
        public UbiSequenceObject GetSequenceByName(string name)
        {
            lock (_syncRoot)
            {
                if (_sequences == null)
                {
                    // The table is read inside the lock, so two first callers do not both query
                    // it.
                    _sequences = ReadSequences();
                }
                UbiSequenceObject sequence;
                _sequences.TryGetValue(name, out sequence);
                return sequence;
            }
        }

        private Dictionary<string, UbiSequenceObject> ReadSequences()
        {
            UbiCache cache = MainManager.Cache;
            UbiSequenceObject.Factory factory = SequenceFactory;
            SbfSqlDialect dialect = cache.ConnectionInfo.Dialect;
            Dictionary<string, UbiSequenceObject> sequences = new Dictionary<string, UbiSequenceObject>();
            using (UbiSqlConnection cnx = cache.AllocDbConnection())
            {
                using (UbiSqlResultSet rs = cnx.ExecuteQuery("SELECT " + dialect.BracketName(factory.NameProperty.ColumnName) + ", " + dialect.BracketName(factory.ValueProperty.ColumnName)
                    + " FROM " + dialect.BracketName(cache.GetTableName(factory, true))))
                {
                    while (rs.MoveNext())
                    {
                        // A NULL value column gives a null Value, and the sequence then reports
                        // itself as not initialized.
                        UbiSequenceObject sequence = NewSequence(rs.GetString(0), rs.IsNull(1) ? (long?)null : rs.GetLong(1));
                        // Rows read from the table are flagged so that a commit updates them
                        // instead of inserting a duplicate key.
                        sequence.IsStored = true;
                        // Assigning through the indexer instead of Add keeps the later row for a
                        // repeated name and does not throw.
                        sequences[sequence.Name] = sequence;
                    }
                }
            }
            return sequences;
        }

        private UbiSequenceObject NewSequence(string name, long? value)
        {
            UbiSequenceObject sequence = (UbiSequenceObject)SequenceFactory.NewInstance(MainManager);
            sequence.Name = name;
            sequence.Value = value;
            return sequence;
        }

        /// <summary>
        /// A new sequence of the class's context, starting after initialValue; it is written by
        /// the next commit of modified sequences.
        /// </summary>
        public UbiSequenceObject CreateSequence(UbiSequenceObject.SequenceContext context, long initialValue)
        {
            // IsStored stays false, so a later commit of this sequence inserts its row instead of
            // updating one.
            return AddSequence(NewSequence(context.Name, initialValue));
        }

        public UbiSequenceObject CreateSequence(string name, int initialValue)
        {
            // The int initial value is stored widened to long?.
            return AddSequence(NewSequence(name, initialValue));
        }

        private UbiSequenceObject AddSequence(UbiSequenceObject sequence)
        {
            lock (_syncRoot)
            {
                if (_sequences == null)
                {
                    // Reading the table before adding keeps a later load from replacing the
                    // dictionary and dropping this entry; the new sequence also replaces any
                    // loaded one of the same name.
                    _sequences = ReadSequences();
                }
                _sequences[sequence.Name] = sequence;
            }
            return sequence;
        }

        public void AddModifiedSequence(UbiSequenceObject sequence)
        {
            lock (_syncRoot)
            {
                // Duplicates are skipped, so a sequence changed several times is written once per
                // commit.
                if (!_modifiedSequences.Contains(sequence))
                {
                    _modifiedSequences.Add(sequence);
                }
            }
        }

        /// <summary>
        /// The sequences marked as modified, which are no longer marked.
        /// </summary>
        public UbiArrayList PopModifiedSequences()
        {
            lock (_syncRoot)
            {
                // Swapping in a fresh list under the lock gives the caller the pending sequences
                // while later changes collect in the new list, so none is dropped or handed out
                // twice.
                UbiArrayList result = _modifiedSequences;
                _modifiedSequences = new UbiArrayList();
                return result;
            }
        }

        /// <summary>
        /// Writes the values of the sequences on the connection: a new row for a sequence not yet
        /// in the table, an update otherwise.
        /// </summary>
        public void CommitModifiedSequences(UbiSqlConnection cnx, UbiArrayList sequences)
        {
            UbiSequenceObject.Factory factory = SequenceFactory;
            SbfSqlDialect dialect = cnx.Dialect;
            // The dialect brackets table and column names; the values go through parameters.
            string tableName = dialect.BracketName(MainManager.Cache.GetTableName(factory, true));
            string nameColumn = dialect.BracketName(factory.NameProperty.ColumnName);
            string valueColumn = dialect.BracketName(factory.ValueProperty.ColumnName);
            foreach (UbiSequenceObject sequence in sequences)
            {
                using (IDbCommand command = cnx.CreateCommand())
                {
                    // Both statements bind @p0 to the value and @p1 to the name, in the order of
                    // the two AddParameter calls below.
                    command.CommandText = sequence.IsStored
                        ? "UPDATE " + tableName + " SET " + valueColumn + " = @p0 WHERE " + nameColumn + " = @p1"
                        : "INSERT INTO " + tableName + " (" + valueColumn + ", " + nameColumn + ") VALUES (@p0, @p1)";
                    UbiInformationManager.AddParameter(command, sequence.Value);
                    UbiInformationManager.AddParameter(command, sequence.Name);
                    cnx.ExecuteNonQuery(command);
                }
                // Set only after the statement runs; a second commit of the same sequence then
                // updates its row.
                sequence.IsStored = true;
            }
        }
    }
}
