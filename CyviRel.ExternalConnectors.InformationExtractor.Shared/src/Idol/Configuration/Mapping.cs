/*
 * Defines the two levels of built-in suggestion rules. A GrammarFileMappingGroup gathers
 * GrammarFileMapping rules under a target term name and adds its own enabled flag, filtering
 * policy and semicolon-separated blocklist. Each GrammarFileMapping ties an entity id and a
 * grammar file to a confidence, normalization and post-processing text, and tangible characters.
 * IdolConfiguration.GrammarFileMappingGroups holds the list of groups, and its editor options read
 * the 'enabled' keys declared here.
 */
using CyviRel.VAF.Configuration;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration
{
    /// <summary>
    /// NameMember is "entityID", the same string as EntityID's DataMember name below, so the two
    /// are kept identical.
    /// </summary>
    [DataContract]
    [PreviewableTextEditor(NameMember = "entityID")]
    public class GrammarFileMapping
    {
        /// <summary>
        /// There is no initializer, so a newly constructed rule has a null EntityID although the
        /// editor marks it required. SuppressMessage silences a build naming rule about the ID
        /// capitalization.
        /// </summary>
        [DataMember(Name = "entityID", IsRequired = false)]
        [JsonConfEditor(
            Label = "Entity Id",
            Hidden = false,
            IsRequired = true
        )]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        [SuppressMessage("Build", "Jubjubnest_NamePropertiesWithPascalCase")]
        public string EntityID { get; set; }

        /// <summary>
        /// Off both as the editor default and as the bool default, so a new rule stays disabled
        /// until set. The 'enabled' key is what the group's preview template reads.
        /// </summary>
        [DataMember(Name = "enabled", IsRequired = false)]
        [JsonConfEditor(
            Label = "Enabled",
            DefaultValue = false
        )]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public bool Enabled { get; set; }

        /// <summary>
        /// Marked required in the editor but has no initializer, so it is null on a new instance.
        /// </summary>
        [DataMember(Name = "grammarFile", IsRequired = false)]
        [JsonConfEditor(
            Label = "Grammar File",
            IsRequired = true
        )]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public string GrammarFile { get; set; }

        /// <summary>
        /// This and the next two hidden strings have no initializer and are null on a new instance.
        /// They are stored as raw text, and nothing in this class parses them.
        /// </summary>
        [DataMember(Name = "equivalentEntityIDs", IsRequired = false)]
        [JsonConfEditor(
            Label = "Equivalent Entity Ids",
            Hidden = true
        )]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public string EquivalentEntityIDs { get; set; }

        [DataMember(Name = "normalizeAs", IsRequired = false)]
        [JsonConfEditor(
            Label = "Normalize As",
            Hidden = true
        )]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public string NormalizeAs { get; set; }

        [DataMember(Name = "postProcessing", IsRequired = false)]
        [JsonConfEditor(
            Label = "Post processing",
            Hidden = true
        )]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public string PostProcessing { get; set; }

        /// <summary>
        /// The editor range is 0.0..1.0. With no initializer and no DefaultValue, a new rule starts
        /// at 0.0.
        /// </summary>
        [DataMember(Name = "confidence", IsRequired = false)]
        [JsonConfFloatEditor(
            Min = 0.0,
            Max = 1.0,
            Label = "Confidence",
            Hidden = false
        )]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public double Confidence { get; set; }


        [DataMember(Name = "comment", IsRequired = false)]
        [JsonConfEditor(
            Label = "Comment",
            DefaultValue = ""
        )]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public string Comment { get; set; } = "";

        /// <summary>
        /// These characters should be allowed to stand by themselves at the beginning and end of a suggestion (without surrounding alphanumeric characters).
        /// A good example of this might be ()s characters. They should be ignored if they are in the middle of a string since they have no
        /// meaning, but they should not be ignored if they bound multiple words like: "2 (March 2020 revised) "(sometimes written "
        /// </summary>
        [DataMember(Name = "tangibleChars", IsRequired = false)]
        [JsonConfEditor(
            Label = "Tangible Characters",
            Hidden = false,
            DefaultValue = ""
        )]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public string TangibleChars { get; set; } = "";
    }

    /// <summary>
    /// NameMember "targetName" matches TargetName's DataMember name, in the same way
    /// GrammarFileMapping uses entityID.
    /// </summary>
    [DataContract]
    [PreviewableTextEditor(NameMember = "targetName")]
    public class GrammarFileMappingGroup
    {
        /// <summary>
        /// Hidden in the editor yet marked required. It has no initializer, so it is null on a new
        /// instance.
        /// </summary>
        [DataMember(Name = "targetName", IsRequired = false)]
        [JsonConfEditor(
            Label = "Target Term Name",
            Hidden = true,
            IsRequired = true
        )]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public string TargetName { get; set; }

        /// <summary>
        /// A group-level switch, off by default. IdolConfiguration's preview for
        /// GrammarFileMappingGroups reads this 'enabled' key.
        /// </summary>
        [DataMember(Name = "enabled", IsRequired = false)]
        [JsonConfEditor(
            Label = "Enabled",
            DefaultValue = false
        )]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public bool Enabled { get; set; }

        /// <summary>
        /// None is the last enum member (value 4), not the zero value Conservative, so the
        /// initializer is what makes a new group start at None. A
        /// default(MetadataSuggestionFilteringPolicyDef) would be Conservative instead.
        /// </summary>
        [DataMember(Name = "metadataSuggestionFilteringPolicy")]
        [JsonConfEditor(
            Label = "Metadata suggestion filtering policy",
            HelpText =
            "Specifies the metadata suggestion filtering policy. Values:\r\n\r\nConservative: When in doubt, suggest nothing.\r\n\r\nModerate: Reasonable sanity checks before suggesting values.\r\n\r\nLiberal: Allow making lots of nearby suggestions.\r\n\r\nCustom: Specify policy using custom settings. \r\n\r\n",
            DefaultValue = MetadataSuggestionFilteringPolicyDef.None,
            Hidden = true
        )]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public MetadataSuggestionFilteringPolicyDef MetadataSuggestionFilteringPolicy { get; set; } =
            MetadataSuggestionFilteringPolicyDef.None;

        /// <summary>
        /// A semicolon-separated list of values that should be blocked (never suggested)
        /// </summary>
        [DataMember(Name = "blacklist")]
        [JsonConfEditor(
            Label = "Blocked Suggestions (Blacklist)",
            IsRequired = false,
            Hidden = true,
            HelpText = "List of metadata suggestions to be blocked. Use semicolon (;) as a separator.",
            DefaultValue = ""
        )]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public string Blacklist { get; set; } = "";

        /// <summary>
        /// Hidden in the editor and starts as an empty list. Each child previews as "Enabled: {0}"
        /// from its 'enabled' key.
        /// </summary>
        [DataMember(Name = "grammarFileMappings", IsRequired = false)]
        [JsonConfEditor(
            Label = "Individual Rules",
            Hidden = true,
            ChildName = "Individual Rule",
            Options = "{ \"childOptions\": { \"previewTemplate\": \"Enabled: {0}\", \"previewSources\": [\"._children{.key=='enabled'}\"]} }"
        )]
        [Security(ChangeBy = SecurityAttribute.UserLevel.Admin)]
        public List<GrammarFileMapping> GrammarFileMappings { get; set; } = new List<GrammarFileMapping>();
    }
}
