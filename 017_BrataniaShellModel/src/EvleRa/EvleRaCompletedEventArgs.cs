using System;
using System.ComponentModel;

namespace Bratania.Shell.Model.EvleRa
{
    // The arguments of the completion events of the portal's asynchronous web methods: the
    // results the web method returned, its error, whether it was cancelled, and the caller's state.

    public partial class RecoverPasswordCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal RecoverPasswordCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }
    }

    public partial class TestConnectionCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal TestConnectionCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }
    }

    public partial class IsProvisionningOpenCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal IsProvisionningOpenCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }
    }

    public partial class GetArchiveAuthorizationCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal GetArchiveAuthorizationCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }
    }

    public partial class GetDeclarationAuthorizationCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal GetDeclarationAuthorizationCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }
    }

    public partial class GetTrackingInfoCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal GetTrackingInfoCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }
    }

    public partial class GetStandardSummariesCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal GetStandardSummariesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }
    }

    public partial class GetPortalXmlDataCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal GetPortalXmlDataCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }
    }

    public partial class GetPortalXslStyleSheetCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal GetPortalXslStyleSheetCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }
    }

    public partial class GetPortalTransformationCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal GetPortalTransformationCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }
    }

    public partial class GetEbicsBankingRightCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal GetEbicsBankingRightCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }
    }

    public partial class CountEbicsBankingRightCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal CountEbicsBankingRightCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }
    }

    public partial class GetApplicationNamesCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal GetApplicationNamesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }
    }
}
