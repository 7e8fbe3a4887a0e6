using System.Collections;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// A source of items read by lists and menus: counted, read page by page, sorted and searched.
    /// </summary>
    public interface UbiDatasource : IEnumerable
    {
        int Count { get; }

        /// <summary>
        /// The domain of the items.
        /// </summary>
        UbiDomain ElementDomain { get; }

        /// <summary>
        /// The items of one page: page index, page length and the length of the last page.
        /// </summary>
        IEnumerator GetPageIterator(int page, int length, int lastPageLength);

        /// <summary>
        /// The index of the first item whose key (keyExp evaluated on it) matches the text, or -1.
        /// </summary>
        int MatchObject(UbiExpression keyExp, UbiEvaluationContext evalCx, string str, bool ignoreCase);

        /// <summary>
        /// The same items sorted by the named key.
        /// </summary>
        UbiDatasource SortedBy(string str);
    }
}
