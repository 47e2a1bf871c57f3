// Stands in for SignaturePad.Forms.SignaturePadView: no finger input here; Strokes is set instead,
// and GetImageStreamAsync draws them with SkiaSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public enum SignatureImageFormat
    {
        Png,
        Jpeg
    }

    public class SignaturePadView : View
    {
        public static readonly BindableProperty StrokeWidthProperty =
            BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(SignaturePadView), 2f);

        public static readonly BindableProperty StrokeColorProperty =
            BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(SignaturePadView), Color.Black);

        private List<List<Point>> _strokes = new List<List<Point>>();

        public float StrokeWidth
        {
            get => (float)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }

        public Color StrokeColor
        {
            get => (Color)GetValue(StrokeColorProperty);
            set => SetValue(StrokeColorProperty, value);
        }

        public IEnumerable<IEnumerable<Point>> Strokes
        {
            get => _strokes;
            set => _strokes = value?.Select(s => s.ToList()).ToList() ?? new List<List<Point>>();
        }

        public IEnumerable<Point> Points => _strokes.SelectMany(s => s);

        public Task<Stream> GetImageStreamAsync(SignatureImageFormat imageFormat)
        {
            var points = Points.ToList();
            if (points.Count == 0)
            {
                return Task.FromResult<Stream>(null);
            }

            // The image always spans from the origin to the furthest point plus StrokeWidth,
            // uncropped, whereas SignaturePad crops to the strokes by default; points reaching
            // (100, 40) with width 2 give a 102 by 42 image.
            var width = (int)Math.Ceiling(points.Max(p => p.X) + StrokeWidth);
            var height = (int)Math.Ceiling(points.Max(p => p.Y) + StrokeWidth);
            using (var surface = SKSurface.Create(new SKImageInfo(width, height)))
            using (var paint = new SKPaint
            {
                Color = ToSk(StrokeColor),
                StrokeWidth = StrokeWidth,
                Style = SKPaintStyle.Stroke,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round,
                IsAntialias = true
            })
            {
                var canvas = surface.Canvas;
                canvas.Clear(BackgroundColor == Color.Default ? SKColors.White : ToSk(BackgroundColor));
                foreach (var stroke in _strokes.Where(s => s.Count > 0))
                {
                    using (var path = new SKPath())
                    {
                        path.MoveTo((float)stroke[0].X, (float)stroke[0].Y);
                        foreach (var p in stroke.Skip(1).DefaultIfEmpty(stroke[0]))
                        {
                            path.LineTo((float)p.X, (float)p.Y);
                        }

                        canvas.DrawPath(path, paint);
                    }
                }

                var stream = new MemoryStream();
                using (var image = surface.Snapshot())
                using (var data = imageFormat == SignatureImageFormat.Jpeg
                    ? image.Encode(SKEncodedImageFormat.Jpeg, 90)
                    : image.Encode(SKEncodedImageFormat.Png, 100))
                {
                    data.SaveTo(stream);
                }

                stream.Position = 0;
                return Task.FromResult<Stream>(stream);
            }
        }

        private static SKColor ToSk(Color color) =>
            new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
    }
}
