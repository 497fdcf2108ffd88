// Part of the stand-in for RhinoCommon: text entities turned into surfaces, with the dimension style and font they take.
using System;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    public class TextEntity : GeometryBase
    {
        string text;
        Plane plane;
        double height, wrapWidth;
        TextHorizontalAlignment alignment;

        public static TextEntity Create(string text, Plane plane, DimensionStyle style, bool wrapped, double rectWidth, double rotationRadians)
        {
            var pl = new Plane(plane);
            pl.Rotate(rotationRadians, plane.ZAxis);
            return new TextEntity
            {
                text = text ?? "", plane = pl, height = style?.TextHeight ?? 1.0,
                alignment = style?.TextHorizontalAlignment ?? TextHorizontalAlignment.Left, wrapWidth = wrapped ? rectWidth : 0,
            };
        }

        /// <summary>
        /// Plain: one planar rectangle per label in the text's plane, as high as the text (times its line count) and as wide as its
        /// characters at 0.6 × height each plus spacing between them; placed after the horizontal alignment, baseline on the plane's X axis.
        /// </summary>
        public Brep[] CreateSurfaces(DimensionStyle dimstyle, double smallCapsScale, double spacing)
        {
            if (text.Length == 0) return new Brep[0];
            double h = dimstyle?.TextHeight ?? height;
            double w = text.Length * 0.6 * h + (text.Length - 1) * spacing;
            int lines = 1;
            if (wrapWidth > 0 && w > wrapWidth) { lines = (int)Math.Ceiling(w / wrapWidth); w = wrapWidth; }
            var align = dimstyle?.TextHorizontalAlignment ?? alignment;
            double x0 = align == TextHorizontalAlignment.Center ? -w / 2 : align == TextHorizontalAlignment.Right ? -w : 0;
            double y0 = -(lines - 1) * h;
            var b = Brep.CreateFromCornerPoints(plane.PointAt(x0, y0), plane.PointAt(x0 + w, y0), plane.PointAt(x0 + w, h), plane.PointAt(x0, h), 1e-9);
            return b == null ? new Brep[0] : new[] { b };
        }

        public override bool Transform(Transform xform)
        {
            var o = xform.Apply(plane.Origin);
            plane = new Plane(o, xform.Apply(plane.Origin + plane.XAxis) - o, xform.Apply(plane.Origin + plane.YAxis) - o);
            return true;
        }
    }
}

namespace Rhino.DocObjects
{
    public enum TextHorizontalAlignment { Left = 0, Center = 1, Right = 2 }

    public class DimensionStyle
    {
        public Font Font { get; set; }
        public double TextHeight { get; set; } = 1.0;
        public TextHorizontalAlignment TextHorizontalAlignment { get; set; }
    }

    public class Font
    {
        public enum FontWeight { Normal }
        public enum FontStyle { Upright }

        readonly string family;
        readonly FontWeight weight;
        readonly FontStyle style;
        readonly bool underlined, strikethrough;

        public Font(string familyName, FontWeight weight, FontStyle style, bool underlined, bool strikethrough)
        {
            family = familyName; this.weight = weight; this.style = style; this.underlined = underlined; this.strikethrough = strikethrough;
        }
    }
}
