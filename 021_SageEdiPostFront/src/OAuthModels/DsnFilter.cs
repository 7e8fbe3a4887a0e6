/*
 * COM-visible filter values, each with its own distinct bit so members can be OR-ed, and each
 * tagged with an EnumOrder from 1 to 12.
 */
using Sage.EdiPostFront.Core;
using System.Runtime.InteropServices;

namespace Sage.EdiPostFront.OAuthModels
{
    [Guid("7B3E7E64-0C0F-43FC-9B57-218BA5052757")]
    [ComVisible(true)]
    public enum DsnFilter
    {
        [EnumOrder(Order = 1)]
        Monthly = 1,
        [EnumOrder(Order = 2)]
        WorkStopping = 2,
        [EnumOrder(Order = 3)]
        EndOfContract = 4,
        [EnumOrder(Order = 4)]
        BackToWork = 8,
        /// <summary>
        /// EnumOrder follows declaration order, not numeric value: 1024 and 2048 sit at orders 5
        /// and 6, ahead of InProgress at 16.
        /// </summary>
        [EnumOrder(Order = 5)]
        UniqueEndOfContract = 1024,
        [EnumOrder(Order = 6)]
        Priming = 2048,
        [EnumOrder(Order = 7)]
        InProgress = 16,
        [EnumOrder(Order = 8)]
        Faithful = 32,
        [EnumOrder(Order = 9)]
        Accepted = 64,
        [EnumOrder(Order = 10)]
        Rejected = 128,
        [EnumOrder(Order = 11)]
        Real = 256,
        [EnumOrder(Order = 12)]
        Test = 512
    }
}
