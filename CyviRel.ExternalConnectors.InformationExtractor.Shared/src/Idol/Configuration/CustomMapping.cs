/*
 * Describes one custom mapping rule that produces a named target term. A rule can hold an optional
 * fixed value and patterns over file extension, file name, file path and document content. It also
 * carries a normalization setting, a confidence from 0 to 1, a language flag, a suggestion
 * filtering policy and a semicolon-separated blacklist. Most pattern members are hidden in the
 * editor, and every member can be changed only at vault-extension level.
 */
using System.Runtime.Serialization;
using CyviRel.IntelligenceServices.Libs;
using CyviRel.VAF.Configuration;

namespace CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration
{
    /// <summary>
    /// NameMember points at the targetName data member, so the editor labels each mapping in a list
    /// by its target term name.
    /// </summary>
    [DataContract]
    [JsonConfEditor(NameMember = "targetName")]
    public class CustomMapping
    {
        /// <summary>
        /// The editor requires this value, but serialized data may omit it; with no initializer the
        /// property is then null.
        /// </summary>
        [DataMember(Name = "targetName", IsRequired = false)]
        [JsonConfEditor(Label = "Target Term Name", IsRequired = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public string TargetName { get; set; }

        /// <summary>
        /// Hidden in the editor and has no initializer, so it stays null whenever the stored data
        /// leaves it out.
        /// </summary>
        [DataMember(Name = "targetValue", IsRequired = false)]
        [JsonConfEditor(Label = "Fixed Value", Hidden = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public string TargetValue { get; set; }

        /// <summary>
        /// This member and the pattern members below it are all hidden in the editor and have no
        /// initializer, so each one is null unless stored data sets it.
        /// </summary>
        [DataMember(Name = "fileExtensionPattern", IsRequired = false)]
        [JsonConfEditor(Label = "File Extension Pattern", Hidden = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public string FileExtensionPattern { get; set; }

        [DataMember(Name = "documentContentPattern", IsRequired = false)]
        [JsonConfEditor(Label = "Document Content Pattern", Hidden = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public string DocumentContentPattern { get; set; }

        [DataMember(Name = "filenamePattern", IsRequired = false)]
        [JsonConfEditor(Label = "Filename Pattern", Hidden = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public string FilenamePattern { get; set; }

        /// <summary>
        /// The filepath pattern
        /// </summary>
        [DataMember(Name = "filePathPattern", IsRequired = false)]
        [JsonConfEditor(Label = "File Path Pattern", Hidden = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public string FilePathPattern { get; set; }

        /// <summary>
        /// Hidden and null when absent, like the patterns above.
        /// </summary>
        [DataMember(Name = "normalizeAs", IsRequired = false)]
        [JsonConfEditor(Label = "Normalize As", Hidden = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public string NormalizeAs { get; set; }

        /// <summary>
        /// The only string member besides the target name that the editor shows.
        /// </summary>
        [DataMember(Name = "comment", IsRequired = false)]
        [JsonConfEditor(Label = "Comment")]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public string Comment { get; set; }

        /// <summary>
        /// There is no initializer, so a mapping without this member deserializes as disabled,
        /// which matches the editor default of false.
        /// </summary>
        [DataMember(Name = "enabled", IsRequired = false)]
        [JsonConfEditor(Label = "Enabled", DefaultValue = false)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public bool Enabled { get; set; }

        /// <summary>
        /// The editor limits entries to the range 0–1. When the value is missing it is 0, the
        /// default for a double.
        /// </summary>
        [DataMember(Name = "confidence", IsRequired = false)]
        [JsonConfFloatEditor(Min = 0, Max = 1, Label = "Confidence", Hidden = false)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public double Confidence { get; set; }

        /// <summary>
        /// A boolean flag, false by default in both the editor and the code.
        /// </summary>
        [DataMember(Name = "documentLanguage", IsRequired = false)]
        [JsonConfEditor(Label = "Document Language", DefaultValue = false)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public bool DocumentLanguage { get; set; }

        /// <summary>
        /// Hidden in the editor. Both the editor and the initializer default to None, and the help
        /// text lists the Conservative, Moderate, Liberal and Custom policies.
        /// </summary>
        [DataMember(Name = "metadataSuggestionFilteringPolicy")]
        [JsonConfEditor(Label = "Metadata suggestion filtering policy", 
            HelpText = "Specifies the metadata suggestion filtering policy. Values:\r\n\r\nConservative: When in doubt, suggest nothing.\r\n\r\nModerate: Reasonable sanity checks before suggesting values.\r\n\r\nLiberal: Allow making lots of nearby suggestions.\r\n\r\nCustom: Specify policy using custom settings. \r\n\r\n",
                        DefaultValue = MetadataSuggestionFilteringPolicyDef.None, Hidden = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
		public MetadataSuggestionFilteringPolicyDef MetadataSuggestionFilteringPolicy { get; set; } = MetadataSuggestionFilteringPolicyDef.None;

        /// <summary>
        /// One string with entries separated by semicolons: for example, "Alpha;Beta" names two
        /// blocked suggestions. The default is an empty string, not null.
        /// </summary>
        [DataMember(Name = "blacklist")]
        [JsonConfEditor(Label = "Blocked Suggestions (blacklist)", IsRequired = false, HelpText = "List of metadata suggestions to be blocked. Use semicolon (;) as a separator.", DefaultValue = "")]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public string Blacklist { get; set; } = "";
    }
}
