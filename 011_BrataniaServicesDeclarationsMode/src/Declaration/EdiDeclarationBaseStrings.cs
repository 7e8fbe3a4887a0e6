using System.Resources;
namespace Bratania.Services.Declarations.Model.Declaration
{
	/// <summary>
	/// Texts of the declarations models and labels of their enums, read from the embedded
	/// resources "Bratania.Services.Declarations.Model.Declaration.EdiDeclarationBaseStrings".
	/// </summary>
	public class EdiDeclarationBaseStrings
	{
		private static ResourceManager _resourceManager;

		protected EdiDeclarationBaseStrings()
		{
		}

		public static ResourceManager ResourceManager
		{
			get
			{
				if ( _resourceManager == null )
				{
					_resourceManager = new ResourceManager( "Bratania.Services.Declarations.Model.Declaration.EdiDeclarationBaseStrings", typeof( EdiDeclarationBaseStrings ).Assembly );
				}
				return _resourceManager;
			}
		}
	}
}
