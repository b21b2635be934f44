/*
 * Holds the settings for one custom entity extractor instance: an on/off switch, a display name, a
 * description and an alias. The IdolConfiguration base class supplies the rest. Each setting is a
 * named data member, has an editor attribute with its label and default, and can be changed only
 * at vault-extension user level.
 */
using CyviRel.Extensibility.Framework.Applications;
using CyviRel.Extensibility.Framework.IntelligenceServices.Declaration;
using CyviRel.VAF.Configuration;
using System.Runtime.Serialization;

namespace CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration
{
    /// <summary>
    /// The configuration for a custom entity extractor.
    /// </summary>
    public class CustomEntityExtractorConfiguration
        : IdolConfiguration,
        IIntelligenceComponentConfiguration,
        IInstanceConfiguration
    {
        /// <summary>
        /// Starts false, so a newly added extractor stays off until someone turns it on.
        /// </summary>
        [DataMember(Name = "enabled", IsRequired = false, Order = 1)]
        [JsonConfEditor(Label = "Enabled", DefaultValue = false)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public bool Enabled { get; set; } = false;

        /// <summary>
        /// New objects get the placeholder text &lt;New Configuration&gt; from the initializer,
        /// while the editor attribute declares an empty default.
        /// </summary>
        [DataMember(Name = "displayName", IsRequired = false, Order = 2)]
        [TextEditor(Label = "Display Name", DefaultValue = "", MaxLength = 100)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public string DisplayName { get; set; } = "<New Configuration>";

        [DataMember(Name = "description", IsRequired = false, Order = 3)]
        [TextEditor(Label = "Description", DefaultValue = "")]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public string Description { get; set; } = "";

        [DataMember(Name = "alias", IsRequired = false, Order = 3)]
        [TextEditor(Label = "Alias Name", DefaultValue = "")]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public string Alias { get; set; } = "";
    }
}
