/*
 * Exposes named text entries from an embedded resource set as static read-only string properties,
 * so callers read, for example, EdiArchiveBaseStrings.ArchiveGraverOk instead of passing key
 * strings around. Every property getter passes its own name as the lookup key to a single
 * ResourceManager that is created on first use and then shared. Creation is guarded by a lock
 * object that is itself created lazily and without locking. The static Culture value applies to
 * every later lookup, and while it is null the ResourceManager chooses the culture itself.
 */
namespace Bratania.Services.Archives.Bizlog.Archive
{
    using global::System;
    using global::System.Diagnostics;
    
    /// <summary>
    /// Makes the debugger treat these members as non-user code, so stepping passes over the
    /// accessors instead of entering them.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class EdiArchiveBaseStrings
    {
        /// <summary>
        /// Stays null until the first read of ResourceManager, and is shared by all properties and
        /// threads afterwards.
        /// </summary>
        private static global::System.Resources.ResourceManager _resourceManager;
        /// <summary>
        /// Used only as the lock target while the ResourceManager is being built, and is created on
        /// demand by InternalSyncObject.
        /// </summary>
        private static object _internalSyncObject;
        /// <summary>
        /// Passed to every GetString call, and a null value means the thread's current UI culture
        /// is used.
        /// </summary>
        private static global::System.Globalization.CultureInfo _resourceCulture;
        
        /// <summary>
        /// The constructor is internal and every member is static, so there is no reason to create
        /// an instance, and code outside the assembly cannot do so.
        /// </summary>
        internal EdiArchiveBaseStrings()
        {
        }

        public static object InternalSyncObject
        {
            get
            {
                // The null check avoids allocating anything on the usual path, after the object
                // already exists.
                if ((_internalSyncObject == null)) {
                    // CompareExchange stores the new object only if the field is still null. When
                    // two threads race, one object wins and the other is discarded, so every
                    // caller locks on the same instance.
                    global::System.Threading.Interlocked.CompareExchange(ref _internalSyncObject, new object(), null);
                }
                // The field is read again here, so a thread that lost the race returns the
                // winner's object and not its own.
                return _internalSyncObject;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The first check skips the lock once the manager exists, so most calls pay only
                // for a reference comparison.
                if (object.ReferenceEquals(_resourceManager, null)) {
                    lock (EdiArchiveBaseStrings.InternalSyncObject) {
                        // The second check inside the lock stops a thread that waited on the lock
                        // from replacing a manager that another thread built in the meantime.
                        if (object.ReferenceEquals(_resourceManager, null)) {
                            // The base name has to match the embedded resource's full name inside
                            // this type's assembly. If it does not match, the manager is still
                            // created, but the first GetString call throws
                            // MissingManifestResourceException.
                            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Bratania.Services.Archives.Bizlog.Archive.EdiArchiveBaseStrings", typeof(EdiArchiveBaseStrings).Assembly);
                            // The field is set only after construction has finished, so no other
                            // thread sees a partly built manager through the unlocked first check.
                            _resourceManager = temp;
                        }
                    }
                }
                return _resourceManager;
            }
        }
        
        /// <summary>
        /// Setting the culture changes the text returned by every property for all threads from
        /// then on, because the field is static and has no per-call override.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return _resourceCulture;
            }
            set
            {
                // No check is made here, and assigning null returns lookups to the current UI
                // culture.
                _resourceCulture = value;
            }
        }

        public static string Aout
        {
            get
            {
                // GetString searches the requested culture, then its parents, then the neutral
                // resources. It returns null when the key is found in none of them, so callers can
                // receive null rather than an empty string.
                return ResourceManager.GetString("Aout", _resourceCulture);
            }
        }

        public static string ArchiveAnnuelle
        {
            get
            {
                return ResourceManager.GetString("ArchiveAnnuelle", _resourceCulture);
            }
        }

        /// <summary>
        /// This property and a few others are internal and cannot be reached outside the assembly,
        /// while the rest are public. The access level of each one matters when it is moved.
        /// </summary>
        internal static string ArchiveCreateLabel
        {
            get
            {
                return ResourceManager.GetString("ArchiveCreateLabel", _resourceCulture);
            }
        }

        public static string ArchiveCreateLabelFileMissing
        {
            get
            {
                return ResourceManager.GetString("ArchiveCreateLabelFileMissing", _resourceCulture);
            }
        }

        internal static string ArchiveDocumentInattendu
        {
            get
            {
                return ResourceManager.GetString("ArchiveDocumentInattendu", _resourceCulture);
            }
        }

        public static string ArchiveEventCreate
        {
            get
            {
                return ResourceManager.GetString("ArchiveEventCreate", _resourceCulture);
            }
        }

        public static string ArchiveEventLog
        {
            get
            {
                return ResourceManager.GetString("ArchiveEventLog", _resourceCulture);
            }
        }

        public static string ArchiveGravageKo
        {
            get
            {
                return ResourceManager.GetString("ArchiveGravageKo", _resourceCulture);
            }
        }

        public static string ArchiveGravageKoMedia
        {
            get
            {
                return ResourceManager.GetString("ArchiveGravageKoMedia", _resourceCulture);
            }
        }

        public static string ArchiveGraver
        {
            get
            {
                return ResourceManager.GetString("ArchiveGraver", _resourceCulture);
            }
        }

        public static string ArchiveGraverMedia
        {
            get
            {
                return ResourceManager.GetString("ArchiveGraverMedia", _resourceCulture);
            }
        }

        public static string ArchiveGraverOk
        {
            get
            {
                return ResourceManager.GetString("ArchiveGraverOk", _resourceCulture);
            }
        }

        public static string ArchiveGraverOkMedia
        {
            get
            {
                return ResourceManager.GetString("ArchiveGraverOkMedia", _resourceCulture);
            }
        }

        public static string ArchiveLogPortalError
        {
            get
            {
                return ResourceManager.GetString("ArchiveLogPortalError", _resourceCulture);
            }
        }

        public static string ArchiveLogPortalOk
        {
            get
            {
                return ResourceManager.GetString("ArchiveLogPortalOk", _resourceCulture);
            }
        }

        public static string ArchiveMensuelle
        {
            get
            {
                return ResourceManager.GetString("ArchiveMensuelle", _resourceCulture);
            }
        }

        public static string ArchivePeriodique
        {
            get
            {
                return ResourceManager.GetString("ArchivePeriodique", _resourceCulture);
            }
        }

        public static string Avril
        {
            get
            {
                return ResourceManager.GetString("Avril", _resourceCulture);
            }
        }

        public static string Decembre
        {
            get
            {
                return ResourceManager.GetString("Decembre", _resourceCulture);
            }
        }

        /// <summary>
        /// The key string has to match the property name exactly, so renaming a property without
        /// renaming its resource entry makes the getter return null.
        /// </summary>
        public static string ErreurModelAbsent
        {
            get
            {
                return ResourceManager.GetString("ErreurModelAbsent", _resourceCulture);
            }
        }

        public static string Fevrier
        {
            get
            {
                return ResourceManager.GetString("Fevrier", _resourceCulture);
            }
        }

        public static string Janvier
        {
            get
            {
                return ResourceManager.GetString("Janvier", _resourceCulture);
            }
        }

        public static string Juillet
        {
            get
            {
                return ResourceManager.GetString("Juillet", _resourceCulture);
            }
        }

        public static string Juin
        {
            get
            {
                return ResourceManager.GetString("Juin", _resourceCulture);
            }
        }

        public static string Mai
        {
            get
            {
                return ResourceManager.GetString("Mai", _resourceCulture);
            }
        }

        public static string Mars
        {
            get
            {
                return ResourceManager.GetString("Mars", _resourceCulture);
            }
        }

        public static string Novembre
        {
            get
            {
                return ResourceManager.GetString("Novembre", _resourceCulture);
            }
        }

        public static string Octobre
        {
            get
            {
                return ResourceManager.GetString("Octobre", _resourceCulture);
            }
        }

        /// <summary>
        /// This gives back the stored string as it is, and any path or file reference inside it is
        /// not checked or resolved here.
        /// </summary>
        public static string RefXslStyleSheetFile
        {
            get
            {
                return ResourceManager.GetString("RefXslStyleSheetFile", _resourceCulture);
            }
        }

        public static string SendNotificationMessageFailed
        {
            get
            {
                return ResourceManager.GetString("SendNotificationMessageFailed", _resourceCulture);
            }
        }

        /// <summary>
        /// This property is internal, unlike the other SendNotificationMessage properties around
        /// it, which are public.
        /// </summary>
        internal static string SendNotificationMessageHeader
        {
            get
            {
                return ResourceManager.GetString("SendNotificationMessageHeader", _resourceCulture);
            }
        }

        public static string SendNotificationMessageSuccedeed
        {
            get
            {
                return ResourceManager.GetString("SendNotificationMessageSuccedeed", _resourceCulture);
            }
        }

        public static string SendNotificationMessageSummary
        {
            get
            {
                return ResourceManager.GetString("SendNotificationMessageSummary", _resourceCulture);
            }
        }

        public static string Septembre
        {
            get
            {
                // Each call performs a new lookup and nothing is cached per property, so a change
                // to Culture is reflected immediately.
                return ResourceManager.GetString("Septembre", _resourceCulture);
            }
        }
    }
}
