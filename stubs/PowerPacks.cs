// Stand-in for the Visual Basic PowerPacks shapes (Microsoft.VisualBasic.PowerPacks): a container
// control that paints the shapes added to it, and the line shape.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.VisualBasic.PowerPacks
{
    public abstract class Shape
    {
        public string Name { get; set; }
        internal abstract void Paint(Graphics g);
    }

    public class LineShape : Shape
    {
        public Color BorderColor { get; set; } = SystemColors.WindowText;
        public int X1 { get; set; }
        public int Y1 { get; set; }
        public int X2 { get; set; }
        public int Y2 { get; set; }

        internal override void Paint(Graphics g)
        {
            using (var pen = new Pen(BorderColor)) g.DrawLine(pen, X1, Y1, X2, Y2);
        }
    }

    public class ShapeContainer : Control
    {
        public List<Shape> Shapes { get; } = new List<Shape>();

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (Shape shape in Shapes) shape.Paint(e.Graphics);
        }
    }
}
