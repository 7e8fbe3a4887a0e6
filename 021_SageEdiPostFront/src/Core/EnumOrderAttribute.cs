using System;

namespace Sage.EdiPostFront.Core
{
    /// <summary>
    /// Specify the creation order
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class EnumOrderAttribute : Attribute
    {
        /// <summary>
        /// Fields without this attribute count as order 0 in GetNamesByOrder.
        /// </summary>
        public int Order { get; set; }
    }
}
