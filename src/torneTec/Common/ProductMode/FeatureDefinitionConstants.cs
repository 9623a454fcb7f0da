/*
 * Holds the feature-name strings for three product modes as compile-time constants for this
 * assembly.
 */
namespace torneTec.Common.ProductMode
{
    internal class FeatureDefinitionConstants
    {
        public const string Feature_OperatorOrHigher = "ProductMode.OperatorOrHigher";
        public const string Feature_Operator = "ProductMode.Operator";
        public const string Feature_Developer = "ProductMode.Developer";
    }
}
