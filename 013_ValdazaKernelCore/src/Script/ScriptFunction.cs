/*
 * Keeps a named script function whose body text builds up chunk by chunk, flags whether any chunk
 * begins with the function keyword string, and forms its full name from the attached device's
 * prefix or, with no device, from the shared browser name.
 */
using System;
using System.Text;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.Render;

namespace Valdaza.Kernel.Core.Script
{
    public class ScriptFunction
    {
        public ScriptFunction(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public string Parameters { get; set; }
        private StringBuilder _contents;
        public string Contents 
        { 
            get {
                // A null builder means no contents were ever set or appended.
                if (_contents == null)
                    return "";
                
                return _contents.ToString(); 
            }
            set
            {
                // Clearing first makes the setter replace the text, while ContainsHeader keeps any
                // earlier true value.
                _contents = null;
                AppendContents(value);
            }
        }
        public FileEntry Source { get; set; }
        public ScriptDevice Device { get; set; }

        public static string GetCommonName(string name)
        {
            return RenderStrings.BROWSER + "_" + name;
        }

        public bool ContainsHeader { get; private set; }
        public string FullName 
        {
            get
            {
                // With no device, a Name of "init" becomes BROWSER + "_init".
                if (Device != null)
                    return Device.FunctionPrefix + Name;

                return GetCommonName(Name);
            }
        }

        public void AppendContents(string buffer)
        {
            if (_contents == null)
                _contents = new StringBuilder();

            _contents.Append(buffer);

            // Only the start of each chunk is checked, and a null buffer throws here.
            if (buffer.StartsWith(RenderStrings.FUNCTION))
                ContainsHeader = true;
        }
    }
}
