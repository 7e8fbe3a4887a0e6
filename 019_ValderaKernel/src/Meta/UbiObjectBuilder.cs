using System;
using System.Collections.Generic;
using System.Data;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// Gathers changes to objects of a main manager's cache (new objects, changed objects and
    /// deleted ones), then writes them in one database transaction (Submit): the inserts, the
    /// updates of the changed columns, then the deletions.
    /// </summary>
    public class UbiObjectBuilder
    {
        private readonly UbiMainManager _mainManager;
        private readonly List<UbiBaseObject> _deletedObjects = new List<UbiBaseObject>();
        private readonly List<UbiBaseObject> _insertedObjects = new List<UbiBaseObject>();
        private readonly List<UbiBaseObject> _updatedObjects = new List<UbiBaseObject>();

        public UbiObjectBuilder(UbiMainManager mainManager)
        {
            _mainManager = mainManager;
        }

        /// <summary>
        /// Marks a new object to be inserted.
        /// </summary>
        public void Insert(UbiBaseObject obj)
        {
            if (!_insertedObjects.Contains(obj))
            {
                _insertedObjects.Add(obj);
            }
        }

        /// <summary>
        /// Marks a changed object to be updated; a new object is inserted instead.
        /// </summary>
        public void Update(UbiBaseObject obj)
        {
            if (!_insertedObjects.Contains(obj) && !_updatedObjects.Contains(obj))
            {
                _updatedObjects.Add(obj);
            }
        }

        /// <summary>
        /// Marks the object for deletion. With withVitalSubObjects, the objects whose life is tied
        /// to it (vital relationships) are deleted first, unless the database deletes them itself
        /// (SQL cascade delete).
        /// </summary>
        public void Delete(SbfContext context, UbiBaseObject obj, bool withVitalSubObjects)
        {
            if (withVitalSubObjects && !_mainManager.Cache.UsesSqlCascadeDelete)
            {
                foreach (UbiProperty property in obj.GetFactory().Properties)
                {
                    if (!property.IsVitalRelationship)
                    {
                        continue;
                    }
                    object value = obj.GetPropertyValue(property);
                    if (value is UbiBaseObject)
                    {
                        Delete(context, (UbiBaseObject)value, true);
                    }
                    else if (value is UbiCollection)
                    {
                        foreach (UbiBaseObject subObject in (UbiCollection)value)
                        {
                            Delete(context, subObject, true);
                        }
                    }
                }
            }
            if (_insertedObjects.Remove(obj))
            {
                return;
            }
            _updatedObjects.Remove(obj);
            if (!_deletedObjects.Contains(obj))
            {
                _deletedObjects.Add(obj);
            }
        }

        /// <summary>
        /// Writes the gathered changes in one transaction, then invalidates the class maps of the
        /// changed classes. On failure nothing is written and the error is added to the container
        /// (a new one when null); it is thrown when throwOnError is true.
        /// </summary>
        public void Submit(UbiErrorContainer errors, bool throwOnError)
        {
            if (errors == null)
            {
                errors = new UbiErrorContainer();
            }
            UbiCache cache = _mainManager.Cache;
            bool written = false;
            using (UbiSqlConnection cnx = cache.AllocDbConnection())
            {
                cnx.AutoCommit = false;
                try
                {
                    using (SbfContext context = SbfContext.FromMainManager(_mainManager))
                    {
                        foreach (UbiBaseObject obj in _insertedObjects)
                        {
                            cnx.Insert(context, obj);
                        }
                    }
                    foreach (UbiBaseObject obj in _updatedObjects)
                    {
                        cnx.Update(obj, null, obj.BizlogContext.DirtyProperties);
                    }
                    foreach (UbiBaseObject obj in _deletedObjects)
                    {
                        using (IDbCommand command = cnx.CreateCommand())
                        {
                            command.CommandText = obj.GetFactory().SqlGetDeleteString(cnx.Dialect, obj);
                            cnx.Delete(obj, command);
                        }
                    }
                    cnx.Commit();
                    written = true;
                }
                catch (Exception ex)
                {
                    cnx.Rollback();
                    UbiLog.Exception(ex);
                    errors.AddError(null, null, UbiException.GetMessage(ex));
                }
            }
            if (written)
            {
                List<UbiBaseObject.Factory> factories = new List<UbiBaseObject.Factory>();
                foreach (UbiBaseObject obj in _insertedObjects)
                {
                    obj.BizlogContext.IsNew = false;
                }
                List<UbiBaseObject> changed = new List<UbiBaseObject>(_insertedObjects);
                changed.AddRange(_updatedObjects);
                changed.AddRange(_deletedObjects);
                foreach (UbiBaseObject obj in changed)
                {
                    if (!factories.Contains(obj.GetFactory()))
                    {
                        factories.Add(obj.GetFactory());
                        cache.InvalidateCache(obj.GetFactory());
                    }
                }
            }
            _insertedObjects.Clear();
            _updatedObjects.Clear();
            _deletedObjects.Clear();
            if (throwOnError && !errors.IsAccepted())
            {
                throw errors.ToException();
            }
        }
    }
}
