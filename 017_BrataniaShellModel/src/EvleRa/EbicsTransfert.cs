using System;

namespace Bratania.Shell.Model.EvleRa
{
    /// <summary>
    /// An EBICS transfer the portal is asked about.
    /// </summary>
    [Serializable]
    public class EbicsTransfert
    {
    }
}
