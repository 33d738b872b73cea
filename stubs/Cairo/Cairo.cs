// Stand-in of the Cairo drawing API, written from this project's calls: it draws nothing.
namespace Cairo
{
    public enum Format { Argb32, Rgb24, A8 }

    public partial class ImageSurface : System.IDisposable
    {
        public int Width { get; }
        public int Height { get; }
        public ImageSurface(Format format, int width, int height) { Width = width; Height = height; }
        public void Dispose() { }
    }

    public partial class Context : System.IDisposable
    {
        public ImageSurface Target { get; }
        public Context(ImageSurface surface) { Target = surface; }
        public void Dispose() { }
    }
}
