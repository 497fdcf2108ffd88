/*
 * Builds IFC material and cross-section entities inside an xbim IfcStore, adding new instances to
 * the passed model and returning them. A material gets an attached property set whose entries are
 * typed and given units according to each property name. Cross sections come back as
 * IfcProfileProperties holding either a parametric profile with a computed area property or a
 * polygonal profile with optional holes. Units are never created here; they are looked up among
 * instances already in the model, so when the model holds no matching unit the lookup yields null
 * and the property is left without a unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Ifc;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.SharedBldgElements;
using Xbim.Ifc4.StructuralElementsDomain;
using Xbim.Ifc4.TopologyResource;
using Xbim.Ifc4.UtilityResource;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.Ifc4.PresentationOrganizationResource;
using MatchFEM.Licensing;
using Grasshopper.Kernel;


namespace Friends
{
    public partial class OSAMtoIFC_SA : MatchFEMBaseComponent
    {
        /// <summary>
        /// Creates an IfcMaterial plus one IfcMaterialProperties set that points at it, and returns
        /// only the material; the property set is reached through its Material reference.
        /// Properties and PropertiesValues are parallel lists read at the same index, so a
        /// recognised name at index i needs a value at PropertiesValues[i] or the indexer throws.
        /// </summary>
        private static IfcMaterial CreateMaterial(IfcStore model, string name, string description, string category,
            List<string> Properties, List<double> PropertiesValues)
        {
            var material = model.Instances.New<IfcMaterial>();
            {
                material.Name = name;
                material.Description = description;
                material.Category = category;
            }
            // The property set takes the same name as the material it describes.
            var materialProps = model.Instances.New<IfcMaterialProperties>();
            {
                materialProps.Name = name;
                materialProps.Material = material;

                for (int i = 0; i < Properties.Count; i++)
                { 
                    // Every name in Properties gets an entry, even an unrecognised one; such
                    // entries keep only their Name, with no value or unit. Name matching below is
                    // exact and case-sensitive.
                    var singleProp = model.Instances.New<IfcPropertySingleValue>();
                    {
                        singleProp.Name = Properties[i];
                        materialProps.Properties.Add(singleProp);
                        // Compressive strength, Young's modulus and shear modulus are all
                        // pressures, so each takes the first pascal SI unit in the model;
                        // FirstOrDefault returns null when none exists, leaving Unit unset.
                        if (Properties[i] == "CompressiveStrength")
                        {
                            singleProp.NominalValue = new IfcPressureMeasure(PropertiesValues[i]);
                            var pressureUnit = model.Instances
                            .FirstOrDefault<IfcSIUnit>(d => d.Name == IfcSIUnitName.PASCAL);
                            singleProp.Unit = pressureUnit;
                        }
                        else if (Properties[i] == "YoungModulus")
                        {
                            singleProp.NominalValue = new IfcPressureMeasure(PropertiesValues[i]);
                            var pressureUnit = model.Instances
                            .FirstOrDefault<IfcSIUnit>(d => d.Name == IfcSIUnitName.PASCAL);
                            singleProp.Unit = pressureUnit;
                        }
                        else if (Properties[i] == "MassDensity")
                        {
                            // Mass density is not a base SI unit, so it is matched against a
                            // derived unit of type MASSDENSITYUNIT instead; this is also null if
                            // the model defines none.
                            singleProp.NominalValue = new IfcMassDensityMeasure(PropertiesValues[i]);
                            var densityUnit = model.Instances
                            .FirstOrDefault<IfcDerivedUnit>(d => d.UnitType == IfcDerivedUnitEnum.MASSDENSITYUNIT);
                            singleProp.Unit = densityUnit;
                        }
                        else if (Properties[i] == "ShearModulus")
                        {
                            singleProp.NominalValue = new IfcPressureMeasure(PropertiesValues[i]);
                            var pressureUnit = model.Instances
                                .FirstOrDefault<IfcSIUnit>(d => d.Name == IfcSIUnitName.PASCAL);
                            singleProp.Unit = pressureUnit;
                        }
                        else if(Properties[i] == "PoissonRatio")
                        {
                            // Poisson's ratio is dimensionless, so only the value is set and no
                            // unit is attached.
                            singleProp.NominalValue = new IfcRatioMeasure(PropertiesValues[i]);
                        }
                    }
                }

            }
            return material;
        }

        /// <summary>
        /// Creates profile properties holding one CrossSectionArea property and a parametric
        /// profile chosen by the exact type string "RECT", "I", "CIRC", "L", "BOX" or "PIPE". The
        /// parameters are read by position, and their meaning depends on the type. The area is
        /// computed from the same parameters and stored as the property's value. For any other type
        /// string, no profile definition is attached and the area property has no value.
        /// </summary>
        private static IfcProfileProperties CreateParametricSection(IfcStore model, string name, string type, List<double> parameters)
        {
            var profileProperties = model.Instances.New<IfcProfileProperties>();
            {
                profileProperties.Name = name;
                profileProperties.Description = "Mechanical Properties of the Cross Section";

            }

            var property = model.Instances.New<IfcPropertySingleValue>();
            {
                property.Name = "CrossSectionArea";
                profileProperties.Properties.Add(property);
            }
            // The first square-metre SI unit in the model becomes the area unit; it is null if
            // none exists.
            var unit  = model.Instances
                .FirstOrDefault<IfcSIUnit>(d => d.Name == IfcSIUnitName.SQUARE_METRE);
            property.Unit = unit;



            // One placement at the origin, with its x-axis along (1, 0), is shared by whichever
            // profile gets built, so the profile's local axes match the section's axes.
            var axis2Placement = model.Instances.New<IfcAxis2Placement2D>();
            var flangeCentreline = model.Instances.New<IfcCartesianPoint>();
            var xAxis = model.Instances.New<IfcDirection>();
            {
                flangeCentreline.Coordinates.Add(0);
                flangeCentreline.Coordinates.Add(0);
                xAxis.DirectionRatios.Add(1);
                xAxis.DirectionRatios.Add(0);
                axis2Placement.Location = flangeCentreline;
                axis2Placement.RefDirection = xAxis;
            }


            if (type == "RECT")
            {
                #region  "RECT"

                var rectangleProfile = model.Instances.New<IfcRectangleProfileDef>();
                {
                    rectangleProfile.ProfileType = IfcProfileTypeEnum.AREA;
                    rectangleProfile.ProfileName = name;
                    // parameters[0] is XDim and parameters[1] is YDim, and the area is their
                    // product: 0.3 and 0.5 give 0.15.
                    rectangleProfile.XDim = parameters[0];
                    rectangleProfile.YDim = parameters[1];
                    var area = parameters[0] * parameters [1];
                    property.NominalValue = new IfcAreaMeasure(area);
                    rectangleProfile.Position = axis2Placement;

                }
                

                profileProperties.ProfileDefinition = rectangleProfile;
                
                #endregion
            } else if (type == "I")
            {
                #region  "I"
                // Parameter order is overall depth, bottom flange width, top flange width, bottom
                // flange thickness, top flange thickness, web thickness.
                var IProfile = model.Instances.New<IfcAsymmetricIShapeProfileDef>();
                {
                    IProfile.ProfileType = IfcProfileTypeEnum.AREA;
                    IProfile.ProfileName = name;
                    IProfile.OverallDepth = parameters[0];
                    IProfile.BottomFlangeWidth = parameters[1];
                    IProfile.TopFlangeWidth = parameters[2];
                    IProfile.BottomFlangeThickness = parameters[3];
                    IProfile.TopFlangeThickness = parameters[4];
                    IProfile.WebThickness = parameters[5];
                    // The area is the two flange rectangles plus a web spanning the clear depth
                    // between them, with no fillets counted. For example, depth 0.4, widths 0.2
                    // and 0.2, flange thicknesses 0.02 and 0.02, and web 0.01 give 0.004 + 0.004 +
                    // 0.36 × 0.01 = 0.0116.
                    var area = parameters[1] * parameters[3] + parameters[2] * parameters[4] + (parameters[0] - parameters[3] - parameters[4]) * parameters[5];
                    property.NominalValue = new IfcAreaMeasure(area);
                    IProfile.Position = axis2Placement;

                }
                profileProperties.ProfileDefinition = IProfile;
                #endregion
            } else if (type == "CIRC")
            {
                #region "CIRC"
                var ctProfile = model.Instances.New<IfcCircleProfileDef>();
                {
                    ctProfile.ProfileType = IfcProfileTypeEnum.AREA;
                    ctProfile.ProfileName = name;
                    // parameters[0] is the radius, not the diameter: a radius of 0.1 gives π ×
                    // 0.01 ≈ 0.0314.
                    ctProfile.Radius = parameters[0];
                    var area = Math.PI * Math.Pow(parameters[0], 2f);
                    property.NominalValue = new IfcAreaMeasure(area);
                    ctProfile.Position = axis2Placement;

                }
                profileProperties.ProfileDefinition = ctProfile;
                #endregion
            } else if (type == "L")
            {
                #region "L"
                var LProfile = model.Instances.New<IfcLShapeProfileDef>();
                {
                    LProfile.ProfileType = IfcProfileTypeEnum.AREA;
                    LProfile.ProfileName = name;
                    LProfile.Width = parameters[0];
                    LProfile.Depth = parameters[1];
                    LProfile.Thickness = parameters[2];
                    // Parameters are width, depth and thickness. One leg counts at full width and
                    // the other only over depth minus thickness, so the corner square is counted
                    // once: 0.1, 0.1 and 0.01 give 0.001 + 0.0009 = 0.0019.
                    var area = parameters[0] * parameters[2] + (parameters[1] - parameters[2]) * parameters[2];
                    property.NominalValue = new IfcAreaMeasure(area);
                    LProfile.Position = axis2Placement;

                }
                profileProperties.ProfileDefinition = LProfile;
                #endregion
            } else if (type == "BOX")
            {
                #region "BOX"
                var HSSProfile = model.Instances.New<IfcRectangleHollowProfileDef>();
                {
                    HSSProfile.ProfileType = IfcProfileTypeEnum.AREA;
                    HSSProfile.ProfileName = name;
                    HSSProfile.XDim = parameters[0];
                    HSSProfile.YDim = parameters[1];
                    HSSProfile.WallThickness = parameters[2];
                    // The area is the outer rectangle minus the inner void, whose sides are each
                    // reduced by two walls: 0.2 × 0.3 with wall 0.01 gives 0.06 − 0.18 × 0.28 =
                    // 0.0096.
                    var area = parameters[0] * parameters[1] - (parameters[0] - 2 * parameters[2]) * (parameters[1] - 2 * parameters[2]);
                    property.NominalValue = new IfcAreaMeasure(area);
                    HSSProfile.Position = axis2Placement;

                }
                profileProperties.ProfileDefinition = HSSProfile;
                #endregion
            } else if (type == "PIPE")
            {
                #region "PIPE"
                var PIPEProfile = model.Instances.New<IfcCircleHollowProfileDef>();
                {
                    PIPEProfile.ProfileType = IfcProfileTypeEnum.AREA;
                    PIPEProfile.ProfileName = name;
                    // parameters[0] is the outer radius and the inner radius is radius minus wall,
                    // so r = 0.1 and t = 0.01 give π(0.01 − 0.0081) ≈ 0.00597.
                    PIPEProfile.Radius = parameters[0];
                    PIPEProfile.WallThickness = parameters[1];
                    var area = Math.PI * Math.Pow(parameters[0], 2f) - Math.PI * Math.Pow(parameters[0] - parameters[1], 2f);
                    property.NominalValue = new IfcAreaMeasure(area);
                    PIPEProfile.Position = axis2Placement;

                }
                profileProperties.ProfileDefinition = PIPEProfile;
                #endregion
            }


            return profileProperties;
        }

        /// <summary>
        /// Builds a profile from an outline BPs and zero or more hole outlines IPs, each a list of
        /// points of which only the first two values are read as x and y. It returns a closed
        /// profile when IPs is empty and a profile with voids otherwise; unlike the parametric
        /// path, no area property is added. BPs needs at least one point, because BPs[0] is read to
        /// close the curve.
        /// </summary>
        private static IfcProfileProperties CreateArbitraryCrossSection(IfcStore model, string name, List<List<double>> BPs,
            List<List<List<double >>> IPs)
        {

            var areaUnit = model.Instances
                .FirstOrDefault<IfcSIUnit>(u => u.UnitType == IfcUnitEnum.AREAUNIT && u.Name == IfcSIUnitName.SQUARE_METRE);
            var lengthUnit = model.Instances
                .FirstOrDefault<IfcSIUnit>(u => u.UnitType == IfcUnitEnum.LENGTHUNIT && u.Name == IfcSIUnitName.METRE);


            // The initializer lambda runs on the new instance before New returns, so the name and
            // description are set as it is created.
            var profileProperties = model.Instances.New<IfcProfileProperties>(pp =>
            {
                pp.Name = name;
                pp.Description = "Mechanical Properties of the Cross Section";
              
            });


            var boundCurve = model.Instances.New<IfcIndexedPolyCurve>(iBoundCurve =>
            {
                iBoundCurve.Points = model.Instances.New<IfcCartesianPointList2D>(pl =>
                {
                    // Each point is rounded to five decimals and stored as entry i of the
                    // coordinate list.
                    for (int i = 0; i < BPs.Count; i++)
                        pl.CoordList.GetAt(i).AddRange(new IfcLengthMeasure[] { System.Math.Round(BPs[i][0],5), System.Math.Round(BPs[i][1],5)});
                    // The first point is appended again at index BPs.Count so the polyline ends
                    // where it starts: four corners become five entries. Without Segments set, the
                    // indexed poly curve runs straight through the points in list order.
                    pl.CoordList.GetAt(BPs.Count).AddRange(new IfcLengthMeasure[] { System.Math.Round(BPs[0][0],5),System.Math.Round(BPs[0][1],5) });
                });
            });
            // Setting SelfIntersect to false only declares that the outline does not cross itself;
            // nothing here checks it, so the supplied points must hold to it.
            boundCurve.SelfIntersect = false;

            // Without holes, the simpler closed-profile type is used and the method returns early.
            if (IPs.Count == 0)
            {
                #region "Cross-Section without Opennings"
                var ArbitraryProfile = model.Instances.New<IfcArbitraryClosedProfileDef>();
                {
                    ArbitraryProfile.ProfileType = IfcProfileTypeEnum.AREA;
                    ArbitraryProfile.ProfileName = name;
                    ArbitraryProfile.OuterCurve = boundCurve;

                    var axis2Placement = model.Instances.New<IfcAxis2Placement2D>();
                    var flangeCentreline = model.Instances.New<IfcCartesianPoint>();
                    var xAxis = model.Instances.New<IfcDirection>();
                    {
                        flangeCentreline.Coordinates.Add(0);
                        flangeCentreline.Coordinates.Add(0);
                        xAxis.DirectionRatios.Add(1);
                        xAxis.DirectionRatios.Add(0);
                        axis2Placement.Location = flangeCentreline;
                        axis2Placement.RefDirection = xAxis;
                    }

                }
                profileProperties.ProfileDefinition = ArbitraryProfile;
                return profileProperties;
                #endregion
            }
            var ArbitraryProfileWithVoids = model.Instances.New<IfcArbitraryProfileDefWithVoids>();
            {
                ArbitraryProfileWithVoids.ProfileType = IfcProfileTypeEnum.AREA;
                ArbitraryProfileWithVoids.ProfileName = name;
                ArbitraryProfileWithVoids.OuterCurve = boundCurve;

                // Each hole becomes its own closed curve, built like the outline with rounding and
                // the first point repeated at the end. The lambdas run immediately inside New, so
                // the captured i always refers to the current hole. Each IPs[i] must be non-empty.
                for (int i = 0; i < IPs.Count; i++)
                {
                    var innerCurve = model.Instances.New<IfcIndexedPolyCurve>(iInnerCurve =>
                    {
                        iInnerCurve.Points = model.Instances.New<IfcCartesianPointList2D>(pl =>
                        {
                            for (int j = 0; j < IPs[i].Count; j++)
                                pl.CoordList.GetAt(j).AddRange(new IfcLengthMeasure[] { System.Math.Round(IPs[i][j][0],5), System.Math.Round(IPs[i][j][1],5) });
                            pl.CoordList.GetAt(IPs[i].Count).AddRange(new IfcLengthMeasure[] { System.Math.Round(IPs[i][0][0],5), System.Math.Round(IPs[i][0][1],5) });
                        });

                    });
                    innerCurve.SelfIntersect = false;

                    ArbitraryProfileWithVoids.InnerCurves.Add(innerCurve);
                }

                var axis2Placement = model.Instances.New<IfcAxis2Placement2D>();
                var flangeCentreline = model.Instances.New<IfcCartesianPoint>();
                var xAxis = model.Instances.New<IfcDirection>();
                {
                    flangeCentreline.Coordinates.Add(0);
                    flangeCentreline.Coordinates.Add(0);
                    xAxis.DirectionRatios.Add(1);
                    xAxis.DirectionRatios.Add(0);
                    axis2Placement.Location = flangeCentreline;
                    axis2Placement.RefDirection = xAxis;
                }

            }
            profileProperties.ProfileDefinition = ArbitraryProfileWithVoids;
            return profileProperties;

        }

    }
} // namespace Friends
