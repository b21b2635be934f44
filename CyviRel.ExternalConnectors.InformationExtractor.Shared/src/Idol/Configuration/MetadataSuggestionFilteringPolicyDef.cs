/*
 * Filtering policies: Conservative is the zero value, and None is last (4).
 */
namespace CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration
{
    public enum MetadataSuggestionFilteringPolicyDef
    {
        Conservative = 0,

        Moderate,

        Liberal,

        Custom,

        None
    }
}
