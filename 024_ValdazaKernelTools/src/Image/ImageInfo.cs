namespace Valdaza.Kernel.Tools.Image
{
    /// <summary>
    /// Size of an image file, in pixels (-1 when unknown).
    /// </summary>
    public sealed class ImageInfo
    {
        public ImageInfo(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }
    }
}
