/*
 * These parts only forward the three values to AsyncCompletedEventArgs and declare nothing else,
 * so handlers read them through Error, Cancelled and UserState. Every class here is partial and
 * has an internal constructor, so only code of this assembly builds these arguments when it raises
 * a completion event.
 */
using System;
using System.ComponentModel;

namespace Bratania.Shell.Model.EvleRa
{
    // The arguments of the completion events of the portal's asynchronous web methods: the
    // error of the web method, whether it was cancelled, and the caller's state.

    public partial class RecoverPasswordCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// exception is null when the web method succeeded. A handler should test Error or
        /// Cancelled before reading any result, because the base class's RaiseExceptionIfNecessary
        /// throws when either is set.
        /// </summary>
        internal RecoverPasswordCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }

    public partial class TestConnectionCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// cancelled is true when the call was stopped before it completed, and the base class
        /// exposes it as Cancelled.
        /// </summary>
        internal TestConnectionCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }

    public partial class IsProvisionningOpenCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// userState is the object the caller passed when it started the asynchronous call, handed
        /// back as UserState. It lets a handler tell apart calls that were running at the same
        /// time.
        /// </summary>
        internal IsProvisionningOpenCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }

    public partial class GetArchiveAuthorizationCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal GetArchiveAuthorizationCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }

    public partial class GetDeclarationAuthorizationCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Like the others, this passes its values straight to the base constructor and adds no
        /// state in this part.
        /// </summary>
        internal GetDeclarationAuthorizationCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }

    public partial class GetTrackingInfoCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal GetTrackingInfoCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }

    public partial class GetStandardSummariesCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal GetStandardSummariesCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }

    public partial class GetPortalXmlDataCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// The error, cancellation and state come from the asynchronous call that completed, in the
        /// same order as the base constructor takes them.
        /// </summary>
        internal GetPortalXmlDataCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }

    public partial class GetPortalXslStyleSheetCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal GetPortalXslStyleSheetCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }

    public partial class GetPortalTransformationCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal GetPortalTransformationCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }

    public partial class GetEbicsBankingRightCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Nothing distinguishes this class in this part beyond its name; a handler tells the
        /// events apart by which event delivered it.
        /// </summary>
        internal GetEbicsBankingRightCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }

    public partial class CountEbicsBankingRightCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal CountEbicsBankingRightCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }

    public partial class GetApplicationNamesCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Built only by code of this assembly, through the internal constructor.
        /// </summary>
        internal GetApplicationNamesCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
