// Stand-in for the host's configuration framework (CyviRel.VAF.Configuration), which cannot be
// had here: the editor attributes that the configuration classes carry, with the named
// properties they set, and MFIdentifier. The attributes only describe the editor; nothing here
// reads them.
using System;

namespace CyviRel.VAF.Configuration
{
    [AttributeUsage(AttributeTargets.All)]
    public class JsonConfEditorAttribute : Attribute
    {
        public string Label { get; set; }
        public string HelpText { get; set; }
        public object DefaultValue { get; set; }
        public bool Hidden { get; set; }
        public bool IsRequired { get; set; }
        public string ShowWhen { get; set; }
        public string ChildName { get; set; }
        public string Options { get; set; }
        public string NameMember { get; set; }
        public string ExtendsEditor { get; set; }
        public string TypeEditor { get; set; }
        public bool UseNonPublicMembers { get; set; }
    }

    public class JsonConfFloatEditorAttribute : JsonConfEditorAttribute
    {
        public double Min { get; set; }
        public double Max { get; set; }
    }

    public class JsonConfIntegerEditorAttribute : JsonConfEditorAttribute
    {
        public int Min { get; set; }
        public int Max { get; set; }
    }

    public class TextEditorAttribute : JsonConfEditorAttribute
    {
        public int MaxLength { get; set; }
    }

    public class PreviewableTextEditorAttribute : JsonConfEditorAttribute
    {
    }

    public class ValueSetterAttribute : JsonConfEditorAttribute
    {
        public string PropertyDefReferencePath { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class MFPropertyDefAttribute : Attribute
    {
        public bool AllowEmpty { get; set; }
        public CyviRelAPI.MFDataType[] Datatypes { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class SecurityAttribute : Attribute
    {
        public enum UserLevel
        {
            Admin,
            Vault,
            VaultExtension
        }

        public UserLevel ChangeBy { get; set; }
    }

    /// <summary>
    /// A reference to a vault structure element by its alias.
    /// </summary>
    public class MFIdentifier
    {
        public string Alias { get; set; }
    }
}
