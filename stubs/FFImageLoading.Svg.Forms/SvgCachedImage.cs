// Stands in for FFImageLoading.Svg.Forms.SvgCachedImage: an SVG CachedImage, kept but not drawn.
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
    }
}
