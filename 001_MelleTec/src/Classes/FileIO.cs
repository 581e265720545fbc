/*
 * Writes a time series to a comma-separated text file and renders a WPF element onto a bitmap.
 * GetJpgImage is an extension method that returns the bitmap without encoding or saving it.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MelleTec.Classes
{
    public static class FileIO
    {
        public static void Save(TimeSeries ts, string filepath)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < ts.Count; i++)
            {                
                // One line per index, key then value joined by a comma; an empty series gives an
                // empty file.
                sb.AppendLine(ts.Keys[i] + "," + ts.Values[i]);
            }

            // Passing false overwrites any existing file instead of appending.
            using (System.IO.StreamWriter writer =
                               new System.IO.StreamWriter(filepath, false, Encoding.UTF8))
            {
                writer.Write(sb.ToString());
            }
        }


        public static RenderTargetBitmap GetJpgImage(this UIElement source, double scale, int quality)
        {
            double actualHeight = source.RenderSize.Height;
            double actualWidth = source.RenderSize.Width;

            // Sizes are pixels at 96 DPI: a 200 by 100 element at scale 2 gives a 400 by 200
            // bitmap; the int casts truncate fractions.
            double renderHeight = actualHeight * scale;
            double renderWidth = actualWidth * scale;

            RenderTargetBitmap renderTarget = new RenderTargetBitmap((int)renderWidth, (int)renderHeight, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
            VisualBrush sourceBrush = new VisualBrush(source);

            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();

            using (drawingContext)
            {
                // The transform stretches the unscaled rectangle to fill the bitmap; the using
                // block closes the context before Render.
                drawingContext.PushTransform(new ScaleTransform(scale, scale));
                drawingContext.DrawRectangle(sourceBrush, null, new Rect(new Point(0, 0), new Point(actualWidth, actualHeight)));
            }
            renderTarget.Render(drawingVisual);
            return renderTarget;
        }
    }
}
