using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.State;
using Valdaza.Kernel.Core.Connector;
using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Tags.List.Helpers {
    /// <summary>
    /// Reads paging and sort arguments, keyed by SourceBase, from the request. A value of -1 means the
    /// argument was absent.
    /// </summary>
    public class ValdazaSubSessionStateListModContext : Valdaza.Kernel.Core.Server.ValdazaSubSessionStateModContext {

		public int CurrentPage
        {
            get;
            set;
        } = -1;

		public int Column
        {
            get;
            set;
        } = -1;

		public int NbItemsByPage
        {
            get;
            set;
        } = -1;

		public override void InitRequestProcessing(Valdaza.Kernel.Core.Server.ValdazaSession session, ValdazaConnector req)
        {
			string numOfPage = req.StringArg("__valdaza_numpage_" + this.SourceBase, null);
			string nbItemsByPage = req.StringArg("__valdaza_nbitemsbypage_" + this.SourceBase, null);
			string sortColumn = req.StringArg("__valdaza_sortcolumn_" + this.SourceBase, null);
			if (numOfPage != null)
			{
                 // Pages are 1-based in the request and 0-based here, so "3" becomes 2. The
                 // fallback argument of 1 becomes page 0.
                 CurrentPage = UbiInteger.Parse(numOfPage, 1) - 1;
            }
            if (sortColumn != null)
            {
                 Column = UbiInteger.Parse(sortColumn, -1);
            }
            if (nbItemsByPage != null)
            {
                 // 5 is the fallback page size. ValdazaListState later raises any value below 1 to 1.
                 NbItemsByPage = UbiInteger.Parse(nbItemsByPage, 5);
            }
        }
    }
}
