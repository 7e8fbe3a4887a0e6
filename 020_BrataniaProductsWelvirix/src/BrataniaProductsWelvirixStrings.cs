/*
 * Formats the product's texts that take a value. Each method reads its template from the base
 * class on every call and fills placeholder {0} with the caller's string, formatted under the
 * current culture.
 */
using System;
using System.Globalization;

namespace Bratania.Products.Welvirix
{
    /// <summary>
    /// The Welvirix texts that take a value: each formats its template with the current culture.
    /// </summary>
    internal sealed class BrataniaProductsWelvirixStrings : BrataniaProductsWelvirixStringsBase
    {
        /// <summary>
        /// For a template such as "Received: {0}" and nom1 "A12", the result is "Received: A12". A
        /// null nom1 fills the placeholder with an empty string.
        /// </summary>
        internal static string ReceivedBySageProductStatus(string nom1)
        {
            // A template that refers to {1} or higher throws FormatException, since the array
            // holds one value. A template without {0} ignores the argument.
            object[] parameters = new object[1];
            parameters[0] = nom1;
            // When the resource is missing, the template is null and string.Format throws
            // ArgumentNullException.
            return string.Format(CultureInfo.CurrentCulture, BrataniaProductsWelvirixStringsBase.ReceivedBySageProductStatus, parameters);
        }
        internal static string SageSendErrorStatus(string nom1)
        {
            object[] parameters = new object[1];
            parameters[0] = nom1;
            return string.Format(CultureInfo.CurrentCulture, BrataniaProductsWelvirixStringsBase.SageSendErrorStatus, parameters);
        }
        internal static string AuthorizedBySageStatus(string nom1)
        {
            object[] parameters = new object[1];
            parameters[0] = nom1;
            return string.Format(CultureInfo.CurrentCulture, BrataniaProductsWelvirixStringsBase.AuthorizedBySageStatus, parameters);
        }
        internal static string RejectedBySageStatus(string nom1)
        {
            object[] parameters = new object[1];
            parameters[0] = nom1;
            return string.Format(CultureInfo.CurrentCulture, BrataniaProductsWelvirixStringsBase.RejectedBySageStatus, parameters);
        }
        internal static string DeclarationAuthorizedBySageMessage(string nom1)
        {
            object[] parameters = new object[1];
            parameters[0] = nom1;
            return string.Format(CultureInfo.CurrentCulture, BrataniaProductsWelvirixStringsBase.DeclarationAuthorizedBySageMessage, parameters);
        }
        internal static string DeclarationReceivedBySageProductMessage(string nom1)
        {
            object[] parameters = new object[1];
            parameters[0] = nom1;
            return string.Format(CultureInfo.CurrentCulture, BrataniaProductsWelvirixStringsBase.DeclarationReceivedBySageProductMessage, parameters);
        }
        internal static string DeclarationRejectedBySageMessage(string nom1)
        {
            object[] parameters = new object[1];
            parameters[0] = nom1;
            return string.Format(CultureInfo.CurrentCulture, BrataniaProductsWelvirixStringsBase.DeclarationRejectedBySageMessage, parameters);
        }
        /// <summary>
        /// As with the methods above, the result depends on the resource template and on the
        /// thread's culture settings at the time of the call.
        /// </summary>
        internal static string ConnectionTestProductFailed(string nom1)
        {
            object[] parameters = new object[1];
            parameters[0] = nom1;
            return string.Format(CultureInfo.CurrentCulture, BrataniaProductsWelvirixStringsBase.ConnectionTestProductFailed, parameters);
        }
    }
}
