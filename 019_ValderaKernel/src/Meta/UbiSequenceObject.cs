namespace Valdera.Kernel.Meta
{
    public abstract class UbiSequenceObject : UbiBaseObject
    {
        public class SequenceContext
        {
        }
    }
}
