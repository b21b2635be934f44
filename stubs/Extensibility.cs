// Stand-in for the host program's extensibility API (CyviRel.Extensibility.*, CyviRelAPI and
// CyviRel.IntelligenceServices.Libs), which cannot be had here: the types that the parts name,
// with the members they use, and a plain server stand-in behind IApplicationContext.
using System.Collections.Generic;

namespace CyviRelAPI
{
    public enum MFDataType
    {
        MFDatatypeText,
        MFDatatypeMultiLineText,
        MFDatatypeLookup,
        MFDatatypeMultiSelectLookup
    }
}

namespace CyviRel.Extensibility.Framework.IntelligenceServices.Declaration
{
    /// <summary>
    /// Marks the configuration of an intelligence component.
    /// </summary>
    public interface IIntelligenceComponentConfiguration
    {
    }
}

namespace CyviRel.Extensibility.Framework.Applications
{
    /// <summary>
    /// Marks the configuration of one instance of a component.
    /// </summary>
    public interface IInstanceConfiguration
    {
    }
}

namespace CyviRel.Extensibility.Terminologies
{
    /// <summary>
    /// A mapping of a term onto vault values; the parts only carry it.
    /// </summary>
    public class TermMap
    {
    }
}

namespace CyviRel.IntelligenceServices.Libs
{
    public class HistoryExtractorLibConfiguration
    {
        public enum SortKey
        {
            LastModified
        }

        public enum ClassRestrictionPolicy
        {
            NONE
        }
    }
}

namespace CyviRel.Extensibility.Applications
{
    /// <summary>
    /// What the host hands to an application.
    /// </summary>
    public interface IApplicationContext
    {
        ServerAccess ServerAccess { get; }
    }

    /// <summary>
    /// Plain stand-in for the host's context: it holds the server stand-in it is given.
    /// </summary>
    public class ApplicationContext : IApplicationContext
    {
        public ApplicationContext(ServerAccess serverAccess)
        {
            ServerAccess = serverAccess;
        }

        public ServerAccess ServerAccess { get; }
    }

    /// <summary>
    /// Plain stand-in for the server: it answers from the execution mode and the per-feature
    /// overrides it was built with.
    /// </summary>
    public class ServerAccess
    {
        private readonly string executionMode;
        private readonly IDictionary<string, string> featureOverrides;

        public ServerAccess(string executionMode, IDictionary<string, string> featureOverrides = null)
        {
            this.executionMode = executionMode;
            this.featureOverrides = featureOverrides ?? new Dictionary<string, string>();
        }

        public string GetServerBinaryExecutionMode()
        {
            return executionMode;
        }

        public string GetServerFeatureFlagMaturityLevelOverride(string featureName)
        {
            return featureOverrides.TryGetValue(featureName, out string level) ? level : "UNSPECIFIED";
        }
    }
}

namespace CyviRel.Extensibility.IntelligenceServices
{
    /// <summary>
    /// A suggested metadata value with the confidence the suggestion engine gave it.
    /// </summary>
    public class MetadataSuggestion
    {
        public string Value { get; set; }

        public double Confidence { get; set; }
    }
}
