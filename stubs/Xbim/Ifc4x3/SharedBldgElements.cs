// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 SharedBldgElements (beams, columns, slabs, roofs, plates, walls,
// doors and stairs). The type enums hold all their IFC members, ending with USERDEFINED and NOTDEFINED (IfcElements lists them).
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.ProductExtension;

namespace Xbim.Ifc4x3.SharedBldgElements
{
    public enum IfcBeamTypeEnum
    {
        BEAM, CORNICE, DIAPHRAGM, EDGEBEAM, GIRDER_SEGMENT, HATSTONE, HOLLOWCORE, JOIST, LINTEL, PIERCAP, SPANDREL, T_BEAM,
        USERDEFINED, NOTDEFINED
    }

    public enum IfcColumnTypeEnum { COLUMN, PIERSTEM, PIERSTEM_SEGMENT, PILASTER, STANDCOLUMN, USERDEFINED, NOTDEFINED }

    public enum IfcSlabTypeEnum { APPROACH_SLAB, BASESLAB, FLOOR, LANDING, PAVING, ROOF, SIDEWALK, TRACKSLAB, WEARING, USERDEFINED, NOTDEFINED }

    public enum IfcRoofTypeEnum
    {
        BARREL_ROOF, BUTTERFLY_ROOF, DOME_ROOF, FLAT_ROOF, FREEFORM, GABLE_ROOF, GAMBREL_ROOF, HIPPED_GABLE_ROOF, HIP_ROOF,
        MANSARD_ROOF, PAVILION_ROOF, RAINBOW_ROOF, SHED_ROOF, USERDEFINED, NOTDEFINED
    }

    public enum IfcPlateTypeEnum
    {
        BASE_PLATE, COVER_PLATE, CURTAIN_PANEL, FLANGE_PLATE, GUSSET_PLATE, SHEET, SPLICE_PLATE, STIFFENER_PLATE, WEB_PLATE,
        USERDEFINED, NOTDEFINED
    }

    public enum IfcWallTypeEnum
    {
        ELEMENTEDWALL, MOVABLE, PARAPET, PARTITIONING, PLUMBINGWALL, POLYGONAL, RETAININGWALL, SHEAR, SOLIDWALL, STANDARD, WAVEWALL,
        USERDEFINED, NOTDEFINED
    }

    public enum IfcDoorTypeEnum { BOOM_BARRIER, DOOR, GATE, TRAPDOOR, TURNSTILE, USERDEFINED, NOTDEFINED }

    public enum IfcDoorTypeOperationEnum
    {
        DOUBLE_DOOR_DOUBLE_SWING, DOUBLE_DOOR_FOLDING, DOUBLE_DOOR_LIFTING_VERTICAL, DOUBLE_DOOR_SINGLE_SWING,
        DOUBLE_DOOR_SINGLE_SWING_OPPOSITE_LEFT, DOUBLE_DOOR_SINGLE_SWING_OPPOSITE_RIGHT, DOUBLE_DOOR_SLIDING, DOUBLE_SWING_LEFT,
        DOUBLE_SWING_RIGHT, FOLDING_TO_LEFT, FOLDING_TO_RIGHT, LIFTING_HORIZONTAL, LIFTING_VERTICAL_LEFT, LIFTING_VERTICAL_RIGHT,
        REVOLVING, REVOLVING_VERTICAL, ROLLINGUP, SINGLE_SWING_LEFT, SINGLE_SWING_RIGHT, SLIDING_TO_LEFT, SLIDING_TO_RIGHT,
        SWING_FIXED_LEFT, SWING_FIXED_RIGHT, USERDEFINED, NOTDEFINED
    }

    public enum IfcStairTypeEnum
    {
        CURVED_RUN_STAIR, DOUBLE_RETURN_STAIR, HALF_TURN_STAIR, HALF_WINDING_STAIR, LADDER, QUARTER_TURN_STAIR, QUARTER_WINDING_STAIR,
        SPIRAL_STAIR, STRAIGHT_RUN_STAIR, THREE_QUARTER_TURN_STAIR, THREE_QUARTER_WINDING_STAIR, TWO_CURVED_RUN_STAIR,
        TWO_QUARTER_TURN_STAIR, TWO_QUARTER_WINDING_STAIR, TWO_STRAIGHT_RUN_STAIR, USERDEFINED, NOTDEFINED
    }

    public class IfcBeam : IfcBuiltElement
    {
        public IfcBeamTypeEnum? PredefinedType { get; set; }
    }

    public class IfcColumn : IfcBuiltElement
    {
        public IfcColumnTypeEnum? PredefinedType { get; set; }
    }

    public class IfcSlab : IfcBuiltElement
    {
        public IfcSlabTypeEnum? PredefinedType { get; set; }
    }

    public class IfcRoof : IfcBuiltElement
    {
        public IfcRoofTypeEnum? PredefinedType { get; set; }
    }

    public class IfcPlate : IfcBuiltElement
    {
        public IfcPlateTypeEnum? PredefinedType { get; set; }
    }

    public class IfcWall : IfcBuiltElement
    {
        public IfcWallTypeEnum? PredefinedType { get; set; }
    }

    public class IfcDoor : IfcBuiltElement
    {
        public IfcPositiveLengthMeasure? OverallHeight { get; set; }
        public IfcPositiveLengthMeasure? OverallWidth { get; set; }
        public IfcDoorTypeEnum? PredefinedType { get; set; }
        public IfcDoorTypeOperationEnum? OperationType { get; set; }
        public IfcLabel? UserDefinedOperationType { get; set; }
    }

    public class IfcStair : IfcBuiltElement
    {
        public IfcStairTypeEnum? PredefinedType { get; set; }
    }
}
