using System;

namespace Bratania.Shell.Model.EvleRa
{
    /// <summary>
    /// The EBICS banking rights the portal grants for the transfers it is asked about.
    /// </summary>
    [Serializable]
    public class EbicsRights
    {
    }
}
