/*
 * Provides string constants and localized strings. CoreStrings holds attribute names as static
 * fields. ValdazaCoreStringsBase lazily creates one ResourceManager for the resource set named
 * after itself in this assembly, and exposes each string as a property that looks up the key of
 * the same name in the culture held by Culture. ValdazaCoreStrings is a sealed subclass of that
 * base with no members of its own.
 */
namespace Valdaza.Kernel.Core.CoreStrings {
    using System.Diagnostics;

    public sealed class CoreStrings {
        /// <summary>
        /// Attribute names used as keys; these are static fields rather than constants, so an
        /// assignment anywhere changes them for every user.
        /// </summary>
        public static string ATTR_NAME = "name";
        public static string ATTR_ID   = "id";
        public static string ATTR_RESOURCE = "resource";
        public static string ATTR_ELEMENT = "element";
        public static string ATTR_TARGETELEMENT = "targetElement";
        public static string ATTR_DATASOURCE = "datasource";
        public static string ATTR_DATASOURCE_TYPE = "datasourcetype";
        public static string ATTR_LAYOUT = "layout";
    }

    public sealed class ValdazaCoreStrings : ValdazaCoreStringsBase {

    }
    /// --------------------------------------------------------------------------------
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public  class ValdazaCoreStringsBase {
        
        /// <summary>
        /// Created once, on the first access of ResourceManager, and reused by every string
        /// property.
        /// </summary>
        private static global::System.Resources.ResourceManager _resourceManager;
        
        /// <summary>
        /// Lock object guarding the creation of _resourceManager; InternalSyncObject creates it on
        /// demand.
        /// </summary>
        private static object _internalSyncObject;
        
        /// <summary>
        /// Null unless Culture is set; every lookup passes it to GetString.
        /// </summary>
        private static global::System.Globalization.CultureInfo _resourceCulture;
        
        /// <summary>
        /// Internal, so only code in this assembly, such as ValdazaCoreStrings, can construct the
        /// class or derive from it.
        /// </summary>
        internal ValdazaCoreStringsBase() {
        }

        public static object InternalSyncObject {
            get {
                // CompareExchange installs a new object only if the field is still null, so
                // threads racing here all end up with the same lock object, and any extra objects
                // are discarded.
                if (_internalSyncObject == null) {
                    System.Threading.Interlocked.CompareExchange(ref _internalSyncObject, new object(), null);
                }
                return _internalSyncObject;
            }
        }

        /// --------------------------------------------------------------------------------
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Double-checked: the unlocked test avoids locking once the manager exists, and
                // the second test inside the lock stops two threads from both creating one.
                if (object.ReferenceEquals(_resourceManager, null)) {
                    lock (InternalSyncObject) {
                        if (object.ReferenceEquals(_resourceManager, null)) {
                            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Valdaza.Kernel.Core.CoreStrings.ValdazaCoreStringsBase", typeof(ValdazaCoreStringsBase).Assembly);
                            // The manager is fully built in temp before Exchange publishes it, so
                            // a thread reading the field outside the lock never sees a partly
                            // built object.
                            global::System.Threading.Interlocked.Exchange(ref _resourceManager, temp);
                        }
                    }
                }
                return _resourceManager;
            }
        }
        
        /// --------------------------------------------------------------------------------
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return _resourceCulture;
            }
            set {
                _resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Each property below looks up the key equal to its own name; GetString returns null when
        /// that key is missing from the resource set.
        /// </summary>
        internal static string BrowserNotSupport {
            get {
                return ResourceManager.GetString("BrowserNotSupport", _resourceCulture);
            }
        }
        
        internal static string Cc {
            get {
                return ResourceManager.GetString("Cc", _resourceCulture);
            }
        }
        
        internal static string EmailFail {
            get {
                return ResourceManager.GetString("EmailFail", _resourceCulture);
            }
        }
        
        internal static string False {
            get {
                return ResourceManager.GetString("False", _resourceCulture);
            }
        }
        
        /// <summary>
        /// Some properties, like this one, are public while most are internal, so only the public
        /// ones are usable outside this assembly.
        /// </summary>
        public static string FalseS {
            get {
                return ResourceManager.GetString("FalseS", _resourceCulture);
            }
        }
        
        internal static string Format {
            get {
                return ResourceManager.GetString("Format", _resourceCulture);
            }
        }
        
        internal static string From {
            get {
                return ResourceManager.GetString("From", _resourceCulture);
            }
        }
        
        internal static string ICc {
            get {
                return ResourceManager.GetString("ICc", _resourceCulture);
            }
        }
        
        internal static string InvalidEmail {
            get {
                return ResourceManager.GetString("InvalidEmail", _resourceCulture);
            }
        }
        
        internal static string Layout {
            get {
                return ResourceManager.GetString("Layout", _resourceCulture);
            }
        }
        
        internal static string Name {
            get {
                return ResourceManager.GetString("Name", _resourceCulture);
            }
        }
        
        internal static string NoRecipient {
            get {
                return ResourceManager.GetString("NoRecipient", _resourceCulture);
            }
        }
        
        internal static string NotAvaible {
            get {
                return ResourceManager.GetString("NotAvaible", _resourceCulture);
            }
        }
        
        internal static string Others {
            get {
                return ResourceManager.GetString("Others", _resourceCulture);
            }
        }
        
        public static string ProgressBarMessage {
            get {
                return ResourceManager.GetString("ProgressBarMessage", _resourceCulture);
            }
        }
        
        internal static string TableFormat {
            get {
                return ResourceManager.GetString("TableFormat", _resourceCulture);
            }
        }
        
        internal static string TableLook {
            get {
                return ResourceManager.GetString("TableLook", _resourceCulture);
            }
        }
        
        internal static string TableSize {
            get {
                return ResourceManager.GetString("TableSize", _resourceCulture);
            }
        }
        
        internal static string TextColor {
            get {
                return ResourceManager.GetString("TextColor", _resourceCulture);
            }
        }

        public static string TextDecorationLineThrough {
            get {
                return ResourceManager.GetString("TextDecorationLineThrough", _resourceCulture);
            }
        }
        
        public static string TextDecorationNone {
            get {
                return ResourceManager.GetString("TextDecorationNone", _resourceCulture);
            }
        }
        
        public static string TextDecorationUnderline {
            get {
                return ResourceManager.GetString("TextDecorationUnderline", _resourceCulture);
            }
        }
        
        internal static string To {
            get {
                return ResourceManager.GetString("To", _resourceCulture);
            }
        }
        
        internal static string True {
            get {
                return ResourceManager.GetString("True", _resourceCulture);
            }
        }
        
        public static string TrueS {
            get {
                return ResourceManager.GetString("TrueS", _resourceCulture);
            }
        }
    }
}
