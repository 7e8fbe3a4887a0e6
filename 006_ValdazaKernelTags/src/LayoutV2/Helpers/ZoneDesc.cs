/*
 * Holds one named zone's string parameters, its set of action names, its position strings, and a
 * flag that DelimiterDescriptor sets when a delimiter targets the zone. Baselayout creates one
 * ZoneDesc per zone name, and when the layout is frozen, each zone still unflagged gets a default
 * element delimiter named after itself.
 */
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Tags.LayoutV2.Helpers {
	public class ZoneDesc {
		private readonly UbiHashtable _parameters;
		private readonly UbiHashtable _action;

		public ZoneDesc(string zoneName) {
			ZoneName = zoneName;
			_parameters = new UbiHashtable();
			_action = new UbiHashtable();
		}
		
		public string ZoneName {get;}

		public void AddParameter(string paramName, string paramValue) {
			lock (_parameters.SyncRoot) {
				_parameters[paramName] = paramValue;
			}
		}

		public string GetParameters(string paramName) {
			lock (_parameters.SyncRoot) {
				return (string)_parameters[paramName];
			}
		}

		/// <summary>
		/// Actions work as a set: adding a name twice keeps one entry, and GetZoneAction returns
		/// null for any name never added.
		/// </summary>
		public void AddAction(string actionName) {
			_action[actionName] = UbiBoolean.True;
		}

		public void AddPosition(string x, string y, string z, string w, string h, string mode) {
			X = x;
			Y = y;
			Z = z;
			H = h;
			W = w;
			Mode = mode;
		}

		public void AddPosition(string pos) {
			Pos = pos;
		}

		public bool HasKnowDelim { get; set; }

		public string X { get; private set; }
		public string Y { get; private set; }
		public string Z { get; private set; }
		public string W { get; private set; }
		public string H { get; private set; }
		public string Mode { get; private set; }
		public string Pos { get; private set; }

		public object GetZoneAction(string actionName) {
			return _action[actionName];
		}
	}
}
