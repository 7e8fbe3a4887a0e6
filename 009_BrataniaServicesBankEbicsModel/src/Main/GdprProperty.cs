using Valdera.Kernel.Meta;

namespace Bratania.Services.BankEbics.Model.Main
{
  /// <summary>
  /// Données liées au données techniques, personnelles.
  /// </summary>
  public class GdprProperty
  {
    public readonly UbiProperty Property;

    public readonly GdprLevel Level;

    /// <summary>
    /// Property is stored as given, without a null check; both fields are fixed here.
    /// </summary>
    public GdprProperty(UbiProperty property, GdprLevel level)
    {
      Property = property;
      Level = level;
    }
  }

  /// <summary>
  /// Values start at 1, so an uninitialised GdprLevel holds 0, which matches no named level.
  /// </summary>
  public enum GdprLevel
  {
    /// <summary>
    /// Niveau 1
    /// </summary>
    Level1 = 1,
    /// <summary>
    /// Niveau 2
    /// </summary>
    Level2 = 2,
    /// <summary>
    /// Niveau 3
    /// </summary>
    Level3 = 3
  }
}
