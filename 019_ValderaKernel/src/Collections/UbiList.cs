using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Collections
{
    /// <summary>
    /// A collection of the objects of a class, typed by T, the interface they implement: the
    /// models' NewCollection make them, so the lists of a class keep its type.
    /// </summary>
    public class UbiList<T> : UbiCollection
    {
        /// <summary>
        /// An empty list of the values of T's domain.
        /// </summary>
        public UbiList()
            : base(UbiDomain.ForType(typeof(T)))
        {
        }

        public UbiList(UbiDomain elementDomain, object[] contents, UbiExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
            : base(elementDomain, contents, sortExpressions, sortBits, restrictingValues, readOnly)
        {
        }

        public new T this[int index]
        {
            get { return (T)base[index]; }
        }

        /// <summary>
        /// The objects of the list for which the condition on the properties of their class, such
        /// as "Code = 'X'", is true.
        /// </summary>
        public UbiList<T> SuchThat(string condition)
        {
            using (SbfContext context = SbfContext.FromLazyScopeEvaluator())
            {
                return (UbiList<T>)SuchThat(context, UbiConditionParser.Parse((UbiBaseObject.Factory)ElementDomain, condition));
            }
        }
    }
}
