#region Code Summary
/* Container class for resource strings used with calls to UbiResourceTable.GetString. */
#endregion
using System.Resources;
namespace Bratania.Services.Declarations.Model.Declaration
{
    /// <summary>
    /// Adds no string names of its own; every resource key resolves through the inherited base
    /// strings, and both model classes below return this class's ResourceManager.
    /// </summary>
    public sealed class EdiDeclarationStrings : EdiDeclarationBaseStrings
    {
        #region Constructor

        public EdiDeclarationStrings()
        {
        }

        #endregion

        #region Strings names definitions
        #endregion
    }
}
