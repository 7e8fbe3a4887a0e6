namespace Valdera.Kernel.Meta.Marker
{
    public class SbfMarkerBuilder
    {
    }
}
