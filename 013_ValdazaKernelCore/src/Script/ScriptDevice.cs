/*
 * Holds the script functions registered for one named device, along with its function prefix and
 * detection string. Functions live in an ordered map keyed by name. AddFunction reuses an existing
 * entry or creates one bound back to this device, and GetFunction reads the same map.
 */
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Core.Script
{
    public sealed class ScriptDevice
    {
        private UbiOrderedMap.Builder _events;
        private ScriptManager _scriptManager;

        public ScriptDevice(ScriptManager scriptManager, string deviceName, string functionPrefix, string deviceDetect, bool clientSideDetection)
        {
            // Both maps are built over the same key and value domain from UbiMap.MakeDomain.
            var domain = UbiMap.MakeDomain(UbiString.DefaultDomain, UbiString.DefaultDomain, true);
            this.Functions = new UbiOrderedMap.Builder(domain);
            this._events = new UbiOrderedMap.Builder(domain);
            this._scriptManager = scriptManager;

            FunctionPrefix = functionPrefix;
            DeviceName = deviceName;
            DeviceDetection = deviceDetect;
        }

        public ScriptFunction GetFunction(string name)
        {
            // A name with no entry gives null, which AddFunction takes as the sign to create one.
            return (ScriptFunction)this.Functions.Lookup(name);
        }

        public ScriptFunction AddFunction(string name)
        {
            ScriptFunction func = GetFunction(name);
            // This is get-or-create: a second call with the same name returns the first function
            // unchanged, so its Device is never reassigned.
            if (func == null)
            {
                func = new ScriptFunction(name);
                func.Device = this;
                this.Functions.Add(name, func);
            }

            return func;
        }

        public UbiOrderedMap.Builder Functions { get; }

        public string FunctionPrefix { get; private set; }

        public string DeviceName { get; private set; }

        public string DeviceDetection { get; private set; }

        public void SetFunctionPrefix(string functionPrefix)
        {
            FunctionPrefix = functionPrefix;
        }

        public void SetDeviceName(string deviceName)
        {
            DeviceName = deviceName;
        }

        public void SetDeviceDetection(string deviceDetection)
        {
            DeviceDetection = deviceDetection;
        }
    }
}
