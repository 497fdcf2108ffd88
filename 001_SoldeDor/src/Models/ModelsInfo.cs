/*
 * Supplies Grasshopper with this plug-in's assembly metadata: a display name and a fixed
 * identifier, with the icon, description and author details left empty. Grasshopper reads these
 * overrides when it loads the assembly.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace Models
{
    public class ModelsInfo : GH_AssemblyInfo
    {
        public override string Name
        {
            get
            {
                return "Models";
            }
        }
        public override Bitmap Icon
        {
            get
            {
                return null;
            }
        }
        public override string Description
        {
            get
            {
                return "";
            }
        }
        /// <summary>
        /// The Guid is a constant, so Grasshopper sees the same identifier for this assembly on
        /// every load.
        /// </summary>
        public override Guid Id
        {
            get
            {
                return new Guid("396073F6-436E-4A61-9C36-FD9631155EB7");
            }
        }

        public override string AuthorName
        {
            get
            {
                return "";
            }
        }
        public override string AuthorContact
        {
            get
            {
                return "";
            }
        }
    }
}
