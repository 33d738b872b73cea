// Stand-in of the Cairo drawing API, written from this project's calls: the drawing calls are
// accepted and draw nothing; only the context's operator is kept.
namespace Cairo
{
    public enum FontWeight { Normal, Bold }

    public enum Operator { Clear, Source, Over, In, Out, Atop, Add }

    /// <summary>Something a context can paint from.</summary>
    public abstract class Surface
    {
    }

    public partial class ImageSurface : Surface
    {
        /// <summary>Paints the surface onto the context at x, y.</summary>
        public void Show(Context context, double x, double y) { }
    }

    public partial class Context
    {
        public Operator Operator { get; set; } = Operator.Over;

        public void Save() { }
        public void Restore() { }
        public void Scale(double sx, double sy) { }
        public void SetSource(Surface source) { }
        public void SetSourceRGBA(double r, double g, double b, double a) { }
        public void Rectangle(double x, double y, double width, double height) { }
        public void FillPreserve() { }
        public void Stroke() { }
    }
}
