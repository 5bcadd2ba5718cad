using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SambaPasyment
{
    /// <summary>
    /// A Button whose corners are rounded to CornerRadius by clipping its region.
    /// </summary>
    public class RoundButton : Button
    {
        int cornerRadius;

        public int CornerRadius
        {
            get { return cornerRadius; }
            set { cornerRadius = value; UpdateRegion(); }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateRegion();
        }

        void UpdateRegion()
        {
            // The arcs' diameter may not exceed the button's smaller side.
            var d = Math.Min(cornerRadius * 2, Math.Min(Width, Height));
            if (d <= 0)
            {
                Region = null;
                return;
            }

            using (var path = new GraphicsPath())
            {
                path.AddArc(0, 0, d, d, 180, 90);
                path.AddArc(Width - d, 0, d, d, 270, 90);
                path.AddArc(Width - d, Height - d, d, d, 0, 90);
                path.AddArc(0, Height - d, d, d, 90, 90);
                path.CloseFigure();
                Region = new Region(path);
            }
        }
    }
}
