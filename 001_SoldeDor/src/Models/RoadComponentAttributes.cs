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


        protected override void Layout()
        {
            base.Layout();

            //Define the button height and padding
            int buttonHeight = 22;
            int padding = 2; 

            //Convert the bounds of the component to a rectangle
            Rectangle rec0 = GH_Convert.ToRectangle(Bounds);

            //Expand the bounds
            rec0.Height += buttonHeight + padding * 2;


            //Define the button bounds
            Rectangle rec1 = rec0;
            rec1.Y = rec1.Bottom - buttonHeight-padding;
            rec1.Height = buttonHeight;
            rec1.Inflate(-padding * 2, 0);

            //Update the component bounds
            Bounds = rec0;

            //Store the button bounds
            ButtonBounds = rec1;


        }

        protected override void Render(Grasshopper.GUI.Canvas.GH_Canvas canvas, Graphics graphics, Grasshopper.GUI.Canvas.GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);

            if (channel == Grasshopper.GUI.Canvas.GH_CanvasChannel.Objects)
            {
                Grasshopper.GUI.Canvas.GH_Capsule but;
                 but = Grasshopper.GUI.Canvas.GH_Capsule.CreateTextCapsule(ButtonBounds, ButtonBounds, Grasshopper.GUI.Canvas.GH_Palette.Black, "Refresh IFC", 2, 0);

                but.Render(graphics, Selected, Owner.Locked, false);
                but.Dispose();
            }

        }

        public override Grasshopper.GUI.Canvas.GH_ObjectResponse RespondToMouseDown(Grasshopper.GUI.Canvas.GH_Canvas sender, Grasshopper.GUI.GH_CanvasMouseEvent e)
        {
            if(e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (((RectangleF)ButtonBounds).Contains(e.CanvasLocation))
                {
                    Owner.ExpireSolution(true);
                    return Grasshopper.GUI.Canvas.GH_ObjectResponse.Handled;
                }
            }

            return base.RespondToMouseDown(sender, e);


        }


    }
}
