/*
 * Carries six serializable Guid lists that split declarations and status details into added,
 * modified and deleted ids. Each list starts empty, so a fresh instance needs no null checks. A
 * setter can still replace a list with null or with another list.
 */
using System;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Bratania.Services.Declarations.Model;
using System.Collections.Generic;
using Bratania.Services.Declarations.Protocol;

namespace Bratania.Services.Declarations.Model.Declaration
{
	[Serializable]
	public class EdiModifyObject
	{
		#region "Fields"
		private List<Guid> _listDeclarationAdd = new List<Guid>();
		#endregion

		#region "Properties"
		/// <summary>
		/// The setter swaps the list reference, so a caller still holding the old list no longer
		/// sees later changes. The same holds for the other five properties.
		/// </summary>
		public List<Guid> ListDeclarationAdd
		{
			get{return _listDeclarationAdd;}
			set{_listDeclarationAdd=value;}
		}
		#endregion

		#region "Fields"
		private List<Guid> _listStatusDetailAdd = new List<Guid>();
		#endregion

		#region "Properties"
		public List<Guid> ListStatusDetailAdd
		{
			get{return _listStatusDetailAdd;}
			set{_listStatusDetailAdd=value;}
		}
		#endregion

		#region "Fields"
		private List<Guid> _listDeclarationModify = new List<Guid>();
		#endregion

		#region "Properties"
		public List<Guid> ListDeclarationModify
		{
			get{return _listDeclarationModify;}
			set{_listDeclarationModify=value;}
		}
		#endregion

		#region "Fields"
		private List<Guid> _listStatusDetailModify = new List<Guid>();
		#endregion

		#region "Properties"
		public List<Guid> ListStatusDetailModify
		{
			get{return _listStatusDetailModify;}
			set{_listStatusDetailModify=value;}
		}
		#endregion

		#region "Fields"
		private List<Guid> _listDeclarationDelete = new List<Guid>();
		#endregion

		#region "Properties"
		public List<Guid> ListDeclarationDelete
		{
			get{return _listDeclarationDelete;}
			set{_listDeclarationDelete=value;}
		}
		#endregion

		#region "Fields"
		private List<Guid> _listStatusDetailDelete = new List<Guid>();
		#endregion

		#region "Properties"
		public List<Guid> ListStatusDetailDelete
		{
			get{return _listStatusDetailDelete;}
			set{_listStatusDetailDelete=value;}
		}

		#endregion
	}
}
