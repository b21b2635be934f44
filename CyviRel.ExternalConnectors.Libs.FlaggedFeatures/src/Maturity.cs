namespace CyviRel.ExternalConnectors.Libs.FlaggedFeatures
{
    /// <summary>
    /// The maturity of a feature, and the execution mode of the server that gates it.
    /// </summary>
    public enum Maturity
    {
        Unspecified,
        Off,
        Dev,
        Alpha,
        Prod
    }
}
