/*
 * Three GDPR levels valued 1 to 3, so the default zero names none.
 */
namespace Bratania.Services.Declarations.Model.Main
{
	public enum GdprLevel
	{
		Level1 = 1,
		Level2 = 2,
		Level3 = 3,
		
	}
}
