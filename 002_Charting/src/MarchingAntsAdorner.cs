/*
 * Draws a thin black rectangle over an element between the Start and End points. Update sets both
 * corners and UpdateEnd moves only End; each then invalidates so OnRender redraws.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Pelvira.Charting
{
    public class MarchingAntsAdorner : Adorner
    {
        public Point Start { get; set; }
        public Point End { get; set; }

        public MarchingAntsAdorner(UIElement adornedElement) : base(adornedElement)
        {
            // The overlay takes no hit tests, so mouse input still reaches the adorned element
            // beneath.
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Rect accepts corners in any order; Start (10,10) with End (4,2) gives a 6x8
            // rectangle at (4,2).
            var rect = new Rect(Start, End);
            var brush = new SolidColorBrush(Colors.Transparent);
            
            // Thin solid black outline
            var pen = new Pen(new SolidColorBrush(Colors.Black), 0.5);
            pen.DashStyle = DashStyles.Solid;
            
            // Crisp bordering
            double offset = pen.Thickness / 2;
            
            // Each edge guideline is shifted by half the 0.5 pen width, 0.25, so WPF snaps the
            // thin outline to device pixels.
            var gSet = new GuidelineSet();
            gSet.GuidelinesX.Add(rect.Left + offset);
            gSet.GuidelinesX.Add(rect.Right + offset);
            gSet.GuidelinesY.Add(rect.Top + offset);
            gSet.GuidelinesY.Add(rect.Bottom + offset);
            
            drawingContext.PushGuidelineSet(gSet);
            drawingContext.DrawRectangle(brush, pen, rect);
        }

        public void Update(Point start, Point end)
        {
            Start = start;
            End = end;
            InvalidateVisual();
        }

        public void UpdateEnd(Point end)
        {
            End = end;
            InvalidateVisual();
        }
    }
}
