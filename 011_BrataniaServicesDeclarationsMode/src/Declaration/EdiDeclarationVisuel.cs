/*
 * Declares a small display record keyed by SBMid, holding a nullable IsExpanded flag, a label and
 * a modification stamp.
 */
using System;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Bratania.Services.Declarations.Model.Main;
namespace Bratania.Services.Declarations.Model.Declaration
{
	#region UbiInterface implementation

	#region Class Declaration

	public interface EdiDeclarationVisuel : IEdiDeclTransactable
	{
		#region "Properties"

		string SBMid
		{
			set;
			get;
		}

		/// <summary>
		/// Nullable, so null is a third state alongside true and false.
		/// </summary>
		Nullable<bool> IsExpanded
		{
			set;
			get;
		}

		string Label
		{
			set;
			get;
		}

		UbiTimestamp LastModificationStamp
		{
			set;
			get;
		}

		#endregion End of Class Declaration
	}
	#endregion

	#endregion
}
