/*
 * Holds the serializable settings for the text analytics information extractor: confidence
 * thresholds, the text subset size, parallelism, dashboard and logging options, date
 * interpretation and the suggestion rules. Each property pairs a DataMember key with editor
 * metadata (label, default, range, visibility) and a Security level that says who may change it.
 * Where an editor default is given, the property initializer uses the same value, so a newly
 * constructed instance starts with the editor defaults. Rule settings nest:
 * GrammarFileMappingGroups holds groups of built-in rules and CustomMappings holds vault-specific
 * ones. GetDefaultConfiguration is the only method and returns the embedded default configuration
 * as text.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using CyviRel.VAF.Configuration;

namespace CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration
{
    /// <summary>
    /// DataContract means only members marked DataMember are serialized, under the Name given
    /// rather than the C# property name; the nested enum and GetDefaultConfiguration carry no data
    /// of their own.
    /// </summary>
    [DataContract]
    [JsonConfEditor]
    public class IdolConfiguration
    {
        /// <summary>
        /// Undefined is declared first, so it is the enum's zero value as well as the default of
        /// DefaultDateFormat. Per the help text, 10/12/2019 reads as 10 December under
        /// DayBeforeMonth and as 12 October under MonthBeforeDay.
        /// </summary>
        public enum DefaultDayMonthDateOrder
        {
            [JsonConfEditor(Label = "No interpretation ")]
            Undefined,

            [JsonConfEditor(Label = "Day before month ")]
            DayBeforeMonth,

            [JsonConfEditor(Label = "Month before day")]
            MonthBeforeDay,
        }

        /// <summary>
        /// One of only two settings whose change level is Vault rather than Admin; the other is
        /// MaxDegreeOfParallelism. It is hidden in the editor and starts as an empty string.
        /// </summary>
        [DataMember(Name = "grammarInfoExtractorToolPath", IsRequired = false, Order = 100)]
        [JsonConfEditor(Label = "Grammar File InfoExtactor Tool Path", DefaultValue = "", Hidden = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Vault)]
        public string GrammarInfoExtractorToolPath { get; set; } = "";

        /// <summary>
        /// The editor limits this to 0..1. MinimumConfidence below has no editor range, and its
        /// default of 0.5 sits under this default of 0.8.
        /// </summary>
        [DataMember(Name = "confidenceDefault", IsRequired = false, Order = 101)]
        [JsonConfFloatEditor(Min = 0, Max = 1, Label = "Confidence Default for Mappings", DefaultValue = 0.8, Hidden = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public double ConfidenceDefault { get; set; } = 0.8;

        [DataMember(Name = "minimumConfidence", IsRequired = false, Order = 102)]
        [JsonConfFloatEditor(Label = "Minimum Confidence", Hidden = true, DefaultValue = 0.5)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public double MinimumConfidence { get; set; } = 0.5;

        /// <summary>
        /// Per the help text, the default of 40 keeps the first 40 KB and the last 20 KB (40/2) of
        /// text, and 0 uses the whole content.
        /// </summary>
        [DataMember(Name = "prefixSizeKb", IsRequired = false, Order = 103)]
        [JsonConfIntegerEditor(
            Label = "Subset of Text Content Used in Analysis (in KB).",
            HelpText = "Use only the first x and the last x/2 kilobytes of text in analysis. (Value 0 means use all content.)",
            DefaultValue = 40,
            Hidden = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public int PrefixSizeKb { get; set; } = 40;

        /// <summary>
        /// The initializer builds the set with StringComparer.OrdinalIgnoreCase, so ".PDF" and
        /// ".pdf" count as one entry and adding a duplicate in either case leaves a single member.
        /// </summary>
        [DataMember(Name = "fileExtensionBlacklist", IsRequired = false)]
        [JsonConfEditor(Hidden = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public HashSet<string> FileExtensionBlacklist { get; set; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Starts as a new CustomHistoryFilterSpec rather than null, so code reading it from a
        /// freshly constructed instance gets an object.
        /// </summary>
        [DataMember(Name = "customHistoryFilterSettings", Order = 105)]
        [JsonConfEditor(Hidden = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public CustomHistoryFilterSpec CustomHistoryFilterSettings { get; set; } = new CustomHistoryFilterSpec();

        /// <summary>
        /// The Options JSON asks the editor to hide the add-item action for these built-in groups.
        /// It previews each child as "Enabled: {0}", filled from the child's 'enabled' key, which
        /// is the DataMember name of GrammarFileMappingGroup.Enabled.
        /// </summary>
        [DataMember(Name = "grammarFileMappingGroups", IsRequired = false, Order = 106)]
        [JsonConfEditor(
            Label = "Built-In Suggestion Rule Categories",
            IsRequired = true,
            ChildName = "Built-In Suggestion Rule Category",
            Hidden = false,
            HelpText = "Suggestion rule categories for extracting information using the built-in analytics grammars. To speed up processing, you should disable the unused rule categories and the unused individual rules.",
            Options = "{ \"hideAddNewItemAction\": true, \"childOptions\": { \"previewTemplate\": \"Enabled: {0}\", \"previewSources\": [\"._children{.key=='enabled'}\"]}}"
            )]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public List<GrammarFileMappingGroup> GrammarFileMappingGroups { get; set; } = new List<GrammarFileMappingGroup>();

        /// <summary>
        /// Uses the same preview as the built-in groups but without hideAddNewItemAction, so custom
        /// rules are not kept from being added. The preview reads each child's 'enabled' key.
        /// </summary>
        [DataMember(Name = "customMappings", IsRequired = false, Order = 107)]
        [JsonConfEditor(
            Label = "Custom Suggestion Rules",
            IsRequired = true,
            Hidden = false,
            ChildName = "Custom Rule",
            HelpText = "Custom rules for vault-specific information extraction needs.",
            Options = "{ \"childOptions\": { \"previewTemplate\": \"Enabled: {0}\", \"previewSources\": [\"._children{.key=='enabled'}\"]} }"
            )]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public List<CustomMapping> CustomMappings { get; set; } = new List<CustomMapping>();

        [DataMember(Name = "comment", IsRequired = false, Order = 109)]
        [JsonConfEditor(
            Label = "Comment",
            DefaultValue = "",
            Hidden = true
        )]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public string Comment { get; set; } = "";

        /// <summary>
        /// The editor range is 1..16 with a default of 4. Like GrammarInfoExtractorToolPath, this
        /// setting's change level is Vault.
        /// </summary>
        [DataMember(Name = "maxDegreeOfParallelism", IsRequired = false)]
        [JsonConfIntegerEditor(
            Label = "Max Degree of Parallelism",
            DefaultValue = 4,
            Min = 1,
            Max = 16,
            Hidden = true
        )]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Vault)]
        public int MaxDegreeOfParallelism { get; set; } = 4;

        /// <summary>
        /// Client dashboard message queue length
        /// </summary>
        [DataMember(Name = "dashboardMsgQueueLength", IsRequired = false)]
        [JsonConfIntegerEditor(Label = "Dashboard Message Queue Length", Hidden = true, DefaultValue = 30)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public UInt32 DashboardMsgQueueLength { get; set; } = 30;

        /// <summary>
        /// No IsRequired is given, which for DataMember means false, so the key may be absent just
        /// as for members that state it explicitly.
        /// </summary>
        [DataMember(Name = "dashboardVerbosity")]
        [JsonConfEditor(
            Label = "Dashboard Log Level",
            Hidden = true,
            DefaultValue = SimpleLog.VerbosityOptions.Info,
            HelpText = "Dashboard log level (\"Trace\" is most verbose; \"Error\" is least verbose)"
        )]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public SimpleLog.VerbosityOptions DashboardVerbosity { get; set; } = SimpleLog.VerbosityOptions.Info;

        /// <summary>
        /// The ShowWhen expression selects the parent's child whose key is 'logConfig', this
        /// member's own DataMember name, when its value is truthy, an empty string, false, zero or
        /// zero-length. The property starts as a new LoggingConfiguration rather than null.
        /// </summary>
        [DataMember(Name = "logConfig")]
        [JsonConfEditor(
            Label = "Logging",
            HelpText = "The configuration to use for logging.",
            Hidden = true,
            ShowWhen = ".parent._children{.key == 'logConfig' && ( .value || .value === '' ||.value === false || .value === 0 || .value.length === 0 ) }",
            IsRequired = false
        )]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public SimpleLog.LoggingConfiguration LoggingConfiguration { get; set; } = new SimpleLog.LoggingConfiguration();

        /// <summary>
        /// Decodes the embedded default_config resource bytes as UTF-8 and returns the raw text; it
        /// does not parse that text into an IdolConfiguration.
        /// </summary>
        public static string GetDefaultConfiguration()
        {
            try
            {
                return System.Text.Encoding.UTF8.GetString(Properties.Resources.default_config);
            }
            catch (Exception ex)
            {
                // Any exception raised while loading is rethrown as a base Exception whose message
                // carries the original exception's full ToString text, stack trace included. The
                // original is not attached as InnerException.
                throw new Exception(
                    "M-Files Information Extractor Text Analytics Error: Could not load default the configuration. " +
                    ex.ToString());
            }
        }

        [DataMember(Name = "tryProcessing2DigitYears", IsRequired = false, Order = 110)]
        [JsonConfEditor(Label = "Try Processing 2-digit Years", DefaultValue = false, Hidden = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public bool TryProcessing2DigitYears { get; set; } = false;


        /// <summary>
        /// Unlike most settings here, this one is visible in the editor. Its default, Undefined, is
        /// also the enum's zero value, so an unset value and the default agree.
        /// </summary>
        [DataMember(Name = "defaultDateFormat", IsRequired = false)]
        [JsonConfEditor(
            Label = "Date Format Interpretation",
            Hidden = false,
            DefaultValue = DefaultDayMonthDateOrder.Undefined,
            HelpText = "A fallback option for specifying how to interpret ambiguous dates, such as 10/12/2019, where \"10\" may refer either to the tenth day or October.\n\nIf the analyzed content includes unambiguous dates, such as 9/28/2018, the service automatically uses that information for interpreting other similarly formatted dates. Otherwise, it uses the value of this setting for interpreting any ambiguous dates.\n\nNo interpretation: The setting is not in use and therefore does not affect the metadata suggestions.\nDay before month: In ambiguous cases, the service assumes that the day precedes the month.\nMonth before day: In ambiguous cases, the service assumes that the month precedes the day.")]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public DefaultDayMonthDateOrder DefaultDateFormat { get; set; } = DefaultDayMonthDateOrder.Undefined;

        /// <summary>
        /// False by default, so history retrieval stays on unless this is set. The ShowWhen
        /// expression follows the logConfig pattern, using this member's own DataMember key.
        /// </summary>
        [DataMember(Name = "disableHistoryRetrieval")]
        [JsonConfEditor(
            Label = "Disable Suggestion History Retrieval",
            HelpText =
            "Option to disable the retrieval of suggestion history. \n\nRetrieving history can help improve the accuracy of suggestion confidence, but can cause slow down and increased memory usage in large vaults.",
            Hidden = true,
            ShowWhen = ".parent._children{.key == 'disableHistoryRetrieval' && ( .value || .value === '' ||.value === false || .value === 0 || .value.length === 0 ) }",
            IsRequired = false
        )]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public bool DisableHistoryRetrieval { get; set; } = false;
    }
}
