namespace Valdaza.Kernel.Tags.Style
{
  /// <summary>
  /// Strings used by Style domain
  /// </summary>
  internal class ValdazaStylestrings : ValdazaStyleStringsBase
  {
  }
}
