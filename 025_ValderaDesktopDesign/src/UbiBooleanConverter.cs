using System.ComponentModel;

namespace Valdera.Desktop.Design
{
    /// <summary>
    /// Property grid converter of a boolean tag attribute kept as text: offers "true" and "false"
    /// and still accepts any text (an expression such as "=x").
    /// </summary>
    public class UbiBooleanConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return false;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(new[] { "true", "false" });
        }
    }
}
