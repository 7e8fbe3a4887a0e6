/*
 * Holds one string, one double, one int and one date as a scratch container with plain read-write
 * properties. A new instance starts with an empty string, zeros, and the local time at
 * construction rather than a fixed date.
 */
using System;

namespace Bratania.Services.Declarations.Desktop
{
	/// <summary>
	/// Description résumée de EdiTvaTemporaryData.
	/// </summary>
	public class EdiTvaTemporaryData
	{
		#region membres privées
		string mString;
		double mDouble;
		int mInt;
		DateTime mDateTime;
		#endregion
		#region constructeur
		internal EdiTvaTemporaryData()
		{
			mString = string.Empty;
			mDouble = 0.0;
			mInt	= 0;
			mDateTime = System.DateTime.Now;
		}
		#endregion
		#region propriétés
		public string String
		{
			get {return mString;}
			set {mString =  value;}
		}
		public double Double	
		{
			get {return mDouble;}
			set {mDouble = value;}
		}
		public int Int
		{
			get {return mInt;}
			set {mInt = value;}
		}
		public DateTime DateTime
		{
			get {return mDateTime;}
			set {mDateTime = value;}
		}
		#endregion
	}
}
