/*
 * Holds the matcher's settings. These cover case sensitivity, characters ignored when comparing,
 * match confidence, and the characters allowed on each side of a match. They also set the minimum
 * token length, the pattern count limit, the rereading interval and schedule, and blocked file
 * extensions. The nested PropertyMatching and PropertyItem types list object types and the extra
 * properties whose values identify them. Logging and dashboard options close the list.
 * GetDefaultConfiguration returns a default configuration stored as an embedded UTF-8 resource.
 * Every data member can be changed only at vault-extension level.
 */
using CyviRel.Extensibility.Terminologies;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using CyviRel.VAF.Configuration;
using CyviRel.SimpleLog;

namespace CyviRel.ExternalConnectors.InformationExtractor.Shared.Matcher
{
    /// <summary>
    /// Only members marked DataMember take part in serialization; GetDefaultConfiguration and
    /// InstanceTerms are not serialized.
    /// </summary>
    [DataContract]
    public class MatcherConfiguration
    {
        /// <summary>
        /// Reads the matcher_default_config resource bytes, decodes them as UTF-8 and returns the
        /// resulting text. The caller gets a string, not a parsed configuration.
        /// </summary>
        public static string GetDefaultConfiguration()
        {
            try
            {
                return System.Text.Encoding.UTF8.GetString(Properties.Resources.matcher_default_config);
            }
            catch (Exception ex)
            {
                // The caught exception is kept only as text in the message. Callers therefore
                // receive a plain Exception with no inner exception attached.
                throw new Exception("M-Files Matcher: Could not load the default configuration. " + ex.ToString());
            }
        }

        /// <summary>
        /// Defaults to true in both the editor attribute and the initializer.
        /// </summary>
        [DataMember(Name = "enableCaseSensitiveMatch", IsRequired = false)]
        [JsonConfEditor(Label = "Case-Sensitive Match", DefaultValue = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public bool EnableCaseSensitiveMatch { get; set; } = true;

        /// <summary>
        /// Each character in the set is ignored when comparing text, so with "-" listed, "M-Files"
        /// and "CyviRel" compare equal as the help text states; an empty set ignores nothing.
        /// </summary>
        [DataMember(Name = "characterWhiteList")]
        [JsonConfEditor(Label = "Exclude Characters (whitelist)", IsRequired = false, Hidden = true, HelpText = "List of characters to be excluded when matching. Each character represents the character to exclude (no separators). E.g. if choosing to ignore \"-\" (without quotation marks), then M-Files and CyviRel would be equivalent.", DefaultValue = "")]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public HashSet<char> CharacterWhiteList { get; set; } = new HashSet<char>();

        /// <summary>
        /// Hidden in the editor. It is 0.9 by default, and the editor keeps entries between 0 and
        /// 1.
        /// </summary>
        [DataMember(Name = "confidence", IsRequired = false)]
        [JsonConfFloatEditor(Label = "Confidence", DefaultValue = 0.9, Hidden = true, Min = 0, Max = 1)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public double Confidence { get; set; } = 0.9;

        /// <summary>
        /// The characters accepted as a left boundary are whitespace, quotes, slashes, common
        /// punctuation, '(', '#', '@', '&lt;' and '_'.
        /// </summary>
        [DataMember(Name = "leftBoundaryWhiteList", IsRequired = false)]
        [JsonConfEditor(Label = "Left Boundary White List", Hidden = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public HashSet<char> LeftBoundaryWhiteList { get; set; } = new HashSet<char>() { '(', ' ', '\'', '/', '\\', '\n', '\r', ',', '.', '!', '?', ';', ':', '"', '#', '@', '<', '\t', '_' };

        /// <summary>
        /// Contains the same characters as the left set, except that ')' and '&gt;' take the place
        /// of '(' and '&lt;', so a closing bracket or angle bracket can end a match.
        /// </summary>
        [DataMember(Name = "rightBoundaryWhiteList", IsRequired = false)]
        [JsonConfEditor(Label = "Right Boundary White List", Hidden = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public HashSet<char> RightBoundaryWhiteList { get; set; } = new HashSet<char>() { ')', ' ', '\'', '/', '\\', '\n', '\r', ',', '.', '!', '?', ';', ':', '"', '#', '@', '>', '\t', '_' };

        /// <summary>
        /// Hidden in the editor, with a default of 4 and an editor minimum of 1.
        /// </summary>
        [DataMember(Name = "minPatternLength", IsRequired = false)]
        [JsonConfIntegerEditor(Label = "Minimum Length of Matched Token", DefaultValue = 4, Min = 1, Hidden = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public int MinPatternLength { get; set; } = 4;

        /// <summary>
        /// Counted in minutes, so 1440 = 24 × 60. The editor will not accept less than 1.
        /// </summary>
        [DataMember(Name = "updateTimeInterval", IsRequired = false)]
        [JsonConfIntegerEditor(Label = "Interval in Minutes Between Metadata Rereading Cycles", DefaultValue = 1440, Min = 1, Hidden = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public int UpdateTimeInterval { get; set; } = 1440; // Default is each day.

        /// <summary>
        /// An unsigned value with an editor minimum of 1000. Using the help text's figure of about
        /// 1 GB for the 200000 default, each pattern takes roughly 5 KB.
        /// </summary>
        [DataMember(Name = "maxNumberOfPatterns", IsRequired = false)]
        [JsonConfIntegerEditor(Label = "Maximum Number of Matching Patterns", Min = 1000, DefaultValue = 200000, Hidden = true, HelpText = "The maximum number of patterns to use for matching. For reference, 200,000 patterns require about 1 GB of memory.")]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public UInt32 MaxNumberOfPatterns { get; set; } = 200000u;

        /// <summary>
        /// Hidden in the editor and has no initializer, so it is null when stored data leaves it
        /// out.
        /// </summary>
        [DataMember(Name = "scheduledUpdateTime", IsRequired = false)]
        [JsonConfEditor(Label = "Scheduled Metadata Rereading Time", Hidden = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public string ScheduledUpdateTime { get; set; }

        /// <summary>
        /// There is no initializer, so the value is 0 both by editor default and when absent.
        /// </summary>
        [DataMember(Name = "minDaysSinceUsage", IsRequired = false)]
        [JsonConfIntegerEditor(Label = "Minimum Days Since Last Usage", DefaultValue = 0, Hidden = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public int MinDaysSinceUsage { get; set; }

        /// <summary>
        /// The initial set uses OrdinalIgnoreCase, so "PDF" and "pdf" count as one entry. A set
        /// assigned through the setter keeps whatever comparer it was built with.
        /// </summary>
        [DataMember(Name = "fileExtensionBlacklist", IsRequired = false)]
        [JsonConfEditor(Hidden = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public HashSet<string> FileExtensionBlacklist { get; set; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);


        /// <summary>
        /// One matching rule holds an object type in Term, the properties whose values also
        /// identify objects of that type, a duplicate policy and value mappings. InstanceTermsData
        /// is internal but still carries data member and editor attributes, and this editor sets
        /// UseNonPublicMembers.
        /// </summary>
        [DataContract]
        [JsonConfEditor(ExtendsEditor = "Term", NameMember = "term", UseNonPublicMembers = true)]
        public class PropertyMatching
        {
            /// <summary>
            /// The values are fixed at 0 and 1. HandleDuplicates has no initializer, so it starts
            /// as ShowDuplicates (0).
            /// </summary>
            public enum MatchOnPropertiesDuplicatePolicy
            {
                [JsonConfEditor(Label = "Show duplicates")]
                ShowDuplicates = 0,
                [JsonConfEditor(Label = "Hide duplicates")]
                RemoveDuplicates = 1
            }

            [DataMember(Name = "term", IsRequired = false)]
            [JsonConfEditor(Label = "Object Type", TypeEditor = "TermOptions", HelpText = "Specify the object type to which you want this rule to apply.", IsRequired = true)]
            [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
            public string Term { get; set; }

            /// <summary>
            /// Builds a new list from InstanceTermsData on every read. Callers can't change the
            /// stored list through it, but the TermMap items themselves are shared. If
            /// InstanceTermsData is null, the List constructor throws ArgumentNullException.
            /// </summary>
            public IEnumerable<TermMap> InstanceTerms
            {
                get 
                {
                    return new List<TermMap>(InstanceTermsData);
                }
            }

            /// <summary>
            /// With no initializer and no stored value this is ShowDuplicates, matching the editor
            /// default.
            /// </summary>
            [DataMember(Name = "handleDuplicates", IsRequired = false)]
            [JsonConfEditor(Label = "Duplicate Handling", Hidden = false, DefaultValue = MatchOnPropertiesDuplicatePolicy.ShowDuplicates, HelpText = "Specify how to handle duplicates, if found.\n\nShow duplicates: Show all suggestions. Hide duplicates: Suggestions are not generated based on objects that are identified via an identical property value.For instance, if you have specified \"Product ID\" as an additional matching property and there are two or more objects sharing the same \"Product ID\" value in your vault, the service does not provide metadata suggestions based on these objects.")]
            [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
            public MatchOnPropertiesDuplicatePolicy HandleDuplicates { get; set; }

            /// <summary>
            /// Starts as an empty list; the editor marks at least one property as required.
            /// </summary>
            [DataMember(Name = "propertyList", IsRequired = false)]
            [JsonConfEditor(Label = "Properties", ChildName = "Property", HelpText = "Specify the properties the values of which you want to use for identifying this type of objects.\n\nMultiple properties are considered alternative ways of identifying the object. For example: Let's say you have in your vault a Product object with the name \"Product ABC\" and with the properties \"Alias\" and \"Product ID\" that have the values \"P-ABC\" and \"1-23456-789-0\", respectively. If you have specified \"Alias\" and \"Product ID\" as additional matching properties, and if the service finds either the phrase \"P-ABC\" or \"1-23456-789-0\" in the document content, it generates the \"Product ABC\" metadata suggestion.", IsRequired = true, Hidden = false)]
            [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
            public List<PropertyItem> PropertyData { get; set; } = new List<PropertyItem>();

            /// <summary>
            /// EmitDefaultValue = false drops the member from output only when the list is null; an
            /// empty list is still written. Order = 5 places it after the members in this type that
            /// have no Order.
            /// </summary>
            [DataMember(Order = 5, Name = "instanceTerms", EmitDefaultValue = false)]
            [ValueSetter(
                  Label = "Value Mappings",
                  PropertyDefReferencePath = "",
                  Hidden = true,
                  ShowWhen = ".parent._children{.key == 'instanceTerms' && .forceHidden == false }.parent._children{.key == 'term' && .term.hasInstanceTerms == true && .filterSet == true }"
                )]
            [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
            internal List<TermMap> InstanceTermsData { get; set; } = new List<TermMap>();
        }

        /// <summary>
        /// Empty by default, so objects are matched by name or title alone until rules are added.
        /// </summary>
        [DataMember(Name = "additionalMatchingProperties", IsRequired = false)]
        [JsonConfEditor(Label = "Additional Matching Properties", IsRequired = false, ChildName = "Property Set", HelpText = "Allows you to specify properties the values of which should be used in addition to that of the default \"Name or title\" for uniquely identifying objects.\n\nFor example: Let's say you have in your vault an object of the Product object type and it has \"Product ABC\"and \"1-23456-789-0\" as its \"Name or title\" and \"Product ID\" values, respectively. If you have defined the \"Product ID\" property of the Product objects to be taken into consideration via this setting, and the service finds that product ID in the document content, it generates the \"Product ABC\" suggestion.")]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public List<PropertyMatching> MatchOnProperties { get; set; } = new List<PropertyMatching>();

        /// <summary>
        /// Holds one property reference. The MFPropertyDef attribute limits choices to text,
        /// multi-line text, lookup and multi-select lookup properties, and it does not allow an
        /// empty choice.
        /// </summary>
        [DataContract]
        [JsonConfEditor(NameMember = "property", UseNonPublicMembers = true)]
        public class PropertyItem
        {
            [DataMember(Name = "property", EmitDefaultValue = false)]
            [MFPropertyDef(AllowEmpty = false, Datatypes = new[] { CyviRelAPI.MFDataType.MFDatatypeText, CyviRelAPI.MFDataType.MFDatatypeMultiLineText, CyviRelAPI.MFDataType.MFDatatypeLookup, CyviRelAPI.MFDataType.MFDatatypeMultiSelectLookup })]
            [JsonConfEditor(Label = "Property", ChildName = "Property", TypeEditor = "MFPropertyDefReference", Hidden = false)]
            [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
            public MFIdentifier Property { get; set; }
        }
        /// <summary>
        /// Starts as a new LoggingConfiguration, so objects built in code never hold null here.
        /// </summary>
        [DataMember(Name = "logConfig")]
        [JsonConfEditor(Label="Logging", HelpText="The configuration to use for logging.", Hidden = true, ShowWhen = ".parent._children{.key == 'logConfig' && ( .value || .value === '' ||.value === false || .value === 0 || .value.length === 0 ) }", IsRequired = false)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public LoggingConfiguration LoggingConfiguration { get; set; } = new LoggingConfiguration();

        /// <summary>
        /// An unsigned value, 30 by default in both the editor and the initializer.
        /// </summary>
        [DataMember(Name = "dashboardMsgQueueLength", IsRequired = false)]
        [JsonConfIntegerEditor(Label = "Dashboard Message Queue Length", Hidden = true, DefaultValue = 30)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public UInt32 DashboardMsgQueueLength { get; set; } = 30;

        /// <summary>
        /// The default is Info; per the help text, Trace is the most verbose level and Error the
        /// least.
        /// </summary>
        [DataMember(Name = "dashboardVerbosity")]
        [JsonConfEditor(Label = "Dashboard Log Level", Hidden = true, DefaultValue = VerbosityOptions.Info, HelpText = "Dashboard log level (\"Trace\" is most verbose; \"Error\" is least verbose)")]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public VerbosityOptions DashboardVerbosity { get; set; } = VerbosityOptions.Info;
    }
}
