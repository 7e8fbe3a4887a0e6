namespace Sage.EdiPostFront
{
    /// <summary>
    /// What EdiPortalWebBrowser reads from the window: the account-login outcome and whether it
    /// closed the window itself.
    /// </summary>
    public partial class WebBrowserWindow
    {
        internal OpenAccountLoginStaticResult Result { get; set; } = OpenAccountLoginStaticResult.Nothing;

        public bool ForceClose { get; set; }
    }
}
