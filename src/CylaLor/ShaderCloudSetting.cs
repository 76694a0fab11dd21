/*
 * Holds the tunable cloud values as one plain object of public float fields, which the mod system
 * loads from a JSON mod config file on client start and writes back to it. Every field carries its
 * default in its initializer, so a fresh instance is the full default set.
 */
namespace CylaLor
{
    /// <summary>
    /// Public fields are what get serialized, so renaming a field changes its key in the saved
    /// file; a value stored under the old key is then ignored and the initializer default is used
    /// instead.
    /// </summary>
    public class ShaderCloudSetting
    {
        public float swg_sampleSmoothMul = 0.5f;
        public float swg_sampleSmoothCeiling = 0.35f;
        public float swg_sampleColSmoothMul = 0.5f;
        public float swg_sampleColSmoothCeiling = 0.15f;
        public float swg_traverseRefStep = 1f;
        /// <summary>
        /// Written as an integer literal but stored as a float, so 5 becomes 5.0f; the same holds
        /// for the other whole-number defaults below.
        /// </summary>
        public float swg_cloudDensity = 5;
        public float swg_cloudHeight = 200;
        public float swg_ditherStrength = 0.8f;
        public float swg_noisPosDiv = 223f;
        public float swg_sampleDensitiyworldPosMul = 1.45f;
        public float swg_sampleDensitiyNoiseSpeed = 0.03f;
        public float swg_sampleDensitiysurfaceTurb1 = 3f;
        public float swg_sampleDensitiysurfaceTurb2 = 2f;
        public float swg_sampleDensitiysurfaceTurb3 = 8.5f;
        public float swg_sampleDensitiysurfaceTurb4 = 1.5f;
        public float swg_sampleDensitiyHeightInfluence = 2.7f;
        public float swg_sampleDensitiyTurbDisplace = 0.4f;
        public float swg_sampleDensitiyTurbBottom1 = 3.2f;
        public float swg_sampleDensitiyTurbBottom2 = 1f;
        public float swg_sampleDensitiyTurbBottom3 = 0.3f;
        public float swg_sampleDensitiyCurvedTurbulence = 0.2f;
        public float swg_sampleDensitiyTurbDisplaceBottomMod = 3.3f;
        public float swg_sampleDensitiySurfaceTurbDiv = 1.8f;
        public float swg_sampleDensitiyErosion1 = 7f;
        public float swg_sampleDensitiyErosion2 = 1f;
        public float swg_sampleDensitiyErosionStrength = 0.4f;
        public float swg_shadedCloudSplitH = 0.2f;
        public float swg_shadedCloudDayBrightMax = 0.4f;
        public float swg_shadedCloudBrightBase = 0.9f;
        public float swg_shadedCloudBrightLow0 = 0.3f;
        public float swg_shadedCloudBrightLow1 = 0.4f;
        public float swg_shadedCloudBrightHigh = 3f;
        public float swg_shadedCloudBlueLow0 = 0.35f;
        public float swg_shadedCloudBlueLow1 = 0.5f;
        public float swg_shadedCloudBlueHigh = 0.2f;
        public float swg_shadedCloudGreyEdge = 0.35f;
        public float swg_shadedCloudGreyStrength = 5.35f;
        public float swg_shadedCloudGreyMax = 0.5f;
        public float swg_shadedCloudGreySumLimit = 0.5f;
        public float swg_shadedCloudTurbEdge = 0.85f;
        public float swg_shadedCloudTurbUpper = 0.2f;
        public float swg_shadedCloudTurbLower = 0.7f;
        public float swg_traverseVerticalBias =  2.4f;
        /// <summary>
        /// Paired with the next field as a Min and Max value. Nothing in this class clamps or
        /// orders the pair, so a value edited in the saved file is taken exactly as written.
        /// </summary>
        public float swg_traverseStepsMin = 32f;
        public float swg_traverseStepsMax = 64f;
        public float swg_traverseStartOffset = 0.5f;
        public float swg_traverseDarkLimit = 0.5f;
        public float swg_traverseDarkBoost = 1f;
        public float swg_traverseOitDist = 50f;
        public float swg_traverseOitRange = 500f;
        public float swg_traverseSkipGrow = 1.2f;
        public float swg_traverseSkipMax = 4f;
        public float swg_mainCurve = 0.11f;
        public float swg_mainWarp = 0.03f;
        /// <summary>
        /// The low plane default is negative and the high one positive. As with every field, any
        /// float value from the config file, negative or not, is accepted unchanged.
        /// </summary>
        public float swg_mainPlaneLow = -77.5f;
        public float swg_mainPlaneHigh = 512.5f;
        public float swg_mainDitherScale = 2640f;
    }
}
