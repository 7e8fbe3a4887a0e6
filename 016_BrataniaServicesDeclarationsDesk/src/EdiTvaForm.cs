namespace Bratania.Services.Declarations.Desktop
{
	/// <summary>
	/// The VAT form (CERFA 3310 and its annexes, 3519) its tax boxes belong to. Its editor is not
	/// part of this build: only the tax boxes (EdiTvaTaxe) name it.
	/// </summary>
	public class EdiTvaForm
	{
	}
}
