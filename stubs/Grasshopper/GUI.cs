// Stand-in for Grasshopper (the host): component attributes (layout, rendering, mouse) and the canvas types they use.
using System;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace Grasshopper.Kernel
{
    public interface IGH_Attributes
    {
        RectangleF Bounds { get; set; }
        void PerformLayout();
        GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e);
    }

    public abstract class GH_Attributes<T> : IGH_Attributes where T : IGH_DocumentObject
    {
        protected GH_Attributes(T owner) { Owner = owner; }

        public T Owner { get; }
        public RectangleF Bounds { get; set; }
        public PointF Pivot { get; set; }
        public bool Selected { get; set; }

        public void PerformLayout() => Layout();
        protected virtual void Layout() { }
        protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel) { }
        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
    }

    internal class GH_GenericAttributes : GH_Attributes<IGH_DocumentObject>
    {
        public GH_GenericAttributes(IGH_DocumentObject owner) : base(owner) { }
    }
}

namespace Grasshopper.Kernel.Attributes
{
    public class GH_ComponentAttributes : GH_Attributes<IGH_Component>
    {
        public GH_ComponentAttributes(IGH_Component owner) : base(owner) { }

        /// <summary>A box as wide as the names and as tall as the longer parameter column (20 units a parameter).</summary>
        protected override void Layout()
        {
            int rows = Math.Max(1, Math.Max(Owner.Params.Input.Count, Owner.Params.Output.Count));
            Bounds = new RectangleF(Pivot.X, Pivot.Y, 120, 20 * rows);
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel == GH_CanvasChannel.Objects)
                graphics.DrawRectangle(Pens.Black, Rectangle.Round(Bounds));
        }
    }
}

namespace Grasshopper.GUI
{
    public class GH_CanvasMouseEvent
    {
        public GH_CanvasMouseEvent(MouseButtons button, PointF canvasLocation)
        {
            Button = button;
            CanvasLocation = canvasLocation;
        }

        public MouseButtons Button { get; }
        public PointF CanvasLocation { get; }
    }
}

namespace Grasshopper.GUI.Canvas
{
    public class GH_Canvas { }

    public enum GH_CanvasChannel { First, Groups, Wires, Objects, Overlay, Last }

    public enum GH_ObjectResponse { Ignore, Capture, Release, Handled }

    public enum GH_Palette { Normal, Hidden, Locked, Warning, Error, White, Grey, Black, Pink, Blue, Brown, Transparent }

    /// <summary>A rounded box with a text, drawn on the canvas.</summary>
    public class GH_Capsule : IDisposable
    {
        private Rectangle box;
        private string text;
        private GH_Palette palette;

        public static GH_Capsule CreateTextCapsule(Rectangle box, Rectangle textbox, GH_Palette palette, string text, int radius, int highlight) =>
            new GH_Capsule { box = box, text = text, palette = palette };

        /// <summary>
        /// This stub draws a plain filled rectangle with the text and ignores selected, locked and
        /// hidden, as well as the radius, text box and highlight passed to CreateTextCapsule;
        /// Grasshopper draws a rounded, shaded capsule that reflects these states.
        /// </summary>
        public void Render(Graphics graphics, bool selected, bool locked, bool hidden)
        {
            using (var fill = new SolidBrush(palette == GH_Palette.Black ? Color.Black : Color.LightGray))
                graphics.FillRectangle(fill, box);
            graphics.DrawString(text, SystemFonts.DefaultFont, palette == GH_Palette.Black ? Brushes.White : Brushes.Black, box);
        }

        public void Dispose() { }
    }
}
