/*
 * Extends a Grasshopper component's box with a "Refresh IFC" button along its bottom edge. Layout
 * enlarges the bounds and stores the button rectangle in ButtonBounds. Render and
 * RespondToMouseDown both depend on that rectangle, so they need Layout to have run first. A left
 * click inside the button expires the owner's solution so it recomputes.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using System;
using System.Drawing;
using System.Linq;

namespace Models
{
    public class RoadComponentAttributes : GH_ComponentAttributes
    {
        Rectangle ButtonBounds { get; set; }

        public RoadComponentAttributes(GH_Component owner) : base(owner) { }


        /// <summary>
        /// The extra height is the button height plus padding above and below: 22 + 2×2 = 26 px.
        /// </summary>
        protected override void Layout()
        {
            base.Layout();

            //Define the button height and padding
            int buttonHeight = 22;
            int padding = 2; 

            //Convert the bounds of the component to a rectangle
            Rectangle componentRec = GH_Convert.ToRectangle(Bounds);

            //Expand the bounds
            componentRec.Height += buttonHeight + padding * 2;


            //Define the button bounds
            Rectangle buttonRec = componentRec;
            // The button sits 2 px above the new bottom. For a box at y=0 that was 60 px tall, the
            // new height is 86 and the button spans y=62 to 84.
            buttonRec.Y = buttonRec.Bottom - buttonHeight-padding;
            buttonRec.Height = buttonHeight;
            // Inflating by -4 horizontally leaves a 4 px margin on each side, so a 100 px wide box
            // gets a 92 px button.
            buttonRec.Inflate(-padding * 2, 0);

            //Update the component bounds
            Bounds = componentRec;

            //Store the button bounds
            ButtonBounds = buttonRec;


        }

        protected override void Render(Grasshopper.GUI.Canvas.GH_Canvas canvas, Graphics graphics, Grasshopper.GUI.Canvas.GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);

            // Drawing only in the Objects channel paints the button once per redraw, together with
            // the component bodies.
            if (channel == Grasshopper.GUI.Canvas.GH_CanvasChannel.Objects)
            {
                Grasshopper.GUI.Canvas.GH_Capsule button;
                 button = Grasshopper.GUI.Canvas.GH_Capsule.CreateTextCapsule(ButtonBounds, ButtonBounds, Grasshopper.GUI.Canvas.GH_Palette.Black, "Refresh IFC", 2, 0);

                button.Render(graphics, Selected, Owner.Locked, false);
                // The capsule is created anew on every render and disposed right after drawing.
                button.Dispose();
            }

        }

        public override Grasshopper.GUI.Canvas.GH_ObjectResponse RespondToMouseDown(Grasshopper.GUI.Canvas.GH_Canvas sender, Grasshopper.GUI.GH_CanvasMouseEvent e)
        {
            if(e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // A hit means a left click inside the button rectangle. ExpireSolution(true)
                // recomputes the owner, and returning Handled stops Grasshopper from treating the
                // click as a drag or selection.
                if (((RectangleF)ButtonBounds).Contains(e.CanvasLocation))
                {
                    Owner.ExpireSolution(true);
                    return Grasshopper.GUI.Canvas.GH_ObjectResponse.Handled;
                }
            }

            // Other buttons and clicks outside the button fall through to the default behaviour.
            return base.RespondToMouseDown(sender, e);


        }


    }
}
