/*
 * Defines the filters for history-based suggestions. They decide whose objects count (the creator
 * or the last modifier), how the class of an object limits them, which date gives recency and how
 * old an object may be. They also set how often a value must recur and whether only empty
 * properties get suggestions. Each setting is a named data member with an editor label, help text
 * and default, plus a code initializer that matches that default. Only vault-extension level users
 * can change them. The sort key and the class policy are enums from
 * HistoryExtractorLibConfiguration.
 */
using CyviRel.IntelligenceServices.Libs;
using CyviRel.VAF.Configuration;
using System.Runtime.Serialization;

namespace CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration
{
    /// <summary>
    /// Under DataContract serialization only the members marked DataMember below are read and
    /// written.
    /// </summary>
    [DataContract]
    public class CustomHistoryFilterSpec
    {
        /// <summary>
        /// Defaults to false, so objects last modified by anyone are searched unless this is
        /// switched on.
        /// </summary>
        [DataMember(Name = "onlyLastModifiedByCurrentUser")]
        [JsonConfEditor(Label = "Look Only in Objects Last Modified by User", HelpText = "If this is set to \"yes\", look for suggestions only in objects last modified by the current user.", DefaultValue = false)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public bool OnlyLastModifiedByCurrentUser { get; set; } = false;

        /// <summary>
        /// The chosen date property does two jobs: it ranks suggestions, with newer dates scoring
        /// higher, and it gives the age that MaxAge is measured against.
        /// </summary>
        [DataMember(Name = "sortKey")]
        [JsonConfEditor(Label = "Recency Property", DefaultValue = HistoryExtractorLibConfiguration.SortKey.LastModified, HelpText = "Select a property to use when taking document recency into account. The more recent the date, the higher the confidence score of the suggestion will be.")]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public HistoryExtractorLibConfiguration.SortKey SortBy { get; set; } = HistoryExtractorLibConfiguration.SortKey.LastModified;

        [DataMember(Name = "classRestriction")]
        [JsonConfEditor(Label = "Class Restriction", DefaultValue = HistoryExtractorLibConfiguration.ClassRestrictionPolicy.NONE, HelpText = "Specifies which object classes are used for generating the suggestions.\r\n\r\nSame class only: Suggestions must be based on the values given to objects of the same class. If no class is set for the object, no suggestions are offered, either.\r\n\r\nSame class if available: Suggestions must be based on the values given to objects of the same class, unless the object has not been specified a class. In this case, suggestions can be generated based on the use history of any object.\r\n\r\nAny class: Suggestions are generated based on the use history of any object.")]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public HistoryExtractorLibConfiguration.ClassRestrictionPolicy ClassRestriction { get; set; } = HistoryExtractorLibConfiguration.ClassRestrictionPolicy.NONE;

        /// <summary>
        /// Unlike the last-modified filter this defaults to true, so out of the box only objects
        /// the current user created are searched.
        /// </summary>
        [DataMember(Name = "onlyCreatedByCurrentUser")]
        [JsonConfEditor(Label = "Look Only in Objects Created by User", HelpText = "If this is set to \"yes\", look for suggestions only in objects created by the current user.", DefaultValue = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public bool OnlyCreatedByCurrentUser { get; set; } = true;

        /// <summary>
        /// Counted in days from the SortBy property's date. The help text says 0 turns the limit
        /// off, and the default of 365 allows about one year.
        /// </summary>
        [DataMember(Name = "maxAge")]
        [JsonConfIntegerEditor(Label = "Expiration in Days", DefaultValue = 365, HelpText = "The number of days after which user history based suggestions are no longer offered for an object. The age of the object is defined by the value of the property specified via the \"Recency Property\" setting. To disable this option, set the value to \"0\".")]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public int MaxAge { get; set; } = 365;

        /// <summary>
        /// With the default of 2, a value used on only one object is never offered; it has to
        /// appear at least twice.
        /// </summary>
        [DataMember(Name = "minFrequency")]
        [JsonConfIntegerEditor(Label = "Value Usage Threshold", DefaultValue = 2, HelpText = "The minimum number of times a metadata value must be used before it is regarded as a suggestion.")]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public int MinFrequency { get; set; } = 2;

        /// <summary>
        /// Defaults to true, so properties that already hold a value get no suggestions.
        /// </summary>
        [DataMember(Name = "onlyEmptyProperties")]
        [JsonConfEditor(Label = "Empty Properties Only", HelpText = "If this is set to \"yes\", offer suggestions only for properties which do not already have a value.", DefaultValue = true)]
        [Security(ChangeBy = SecurityAttribute.UserLevel.VaultExtension)]
        public bool OnlyEmptyProperties { get; set; } = true;
    }
}
