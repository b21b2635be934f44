/*
 * Checks that the intelligence configuration classes load correctly through Newtonsoft.Json. The
 * stored default JSON must deserialize to the same serialized form as a freshly constructed
 * object. Hand-written JSON must land in the right typed properties, including nested groups, enum
 * names and class defaults for keys the JSON leaves out. Both tests only deserialize and compare;
 * no other component runs.
 */
using System.Linq;
using CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration;
using CyviRel.ExternalConnectors.InformationExtractor.Shared.Matcher;
using Newtonsoft.Json;
using Xunit;

namespace Enterprise.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void DefaultConfigurationsLoadAtTheDeclaredDefaults()
        {
            IdolConfiguration idol = JsonConvert.DeserializeObject<IdolConfiguration>(IdolConfiguration.GetDefaultConfiguration());
            MatcherConfiguration matcher = JsonConvert.DeserializeObject<MatcherConfiguration>(MatcherConfiguration.GetDefaultConfiguration());

            // Comparing serialized text instead of the objects needs no Equals override on the
            // configuration classes. It also catches any property whose class default differs from
            // the stored default JSON.
            Assert.Equal(JsonConvert.SerializeObject(new IdolConfiguration()), JsonConvert.SerializeObject(idol));
            Assert.Equal(JsonConvert.SerializeObject(new MatcherConfiguration()), JsonConvert.SerializeObject(matcher));
        }

        [Fact]
        public void StoredConfigurationsLoadWithTheirValues()
        {
            // The JSON uses the camelCase keys of the stored form, and the enums are given by
            // name, such as "DayBeforeMonth" and "Liberal".
            CustomEntityExtractorConfiguration custom = JsonConvert.DeserializeObject<CustomEntityExtractorConfiguration>(@"{
                ""enabled"": true, ""displayName"": ""Invoices"", ""confidenceDefault"": 0.7, ""defaultDateFormat"": ""DayBeforeMonth"",
                ""customHistoryFilterSettings"": { ""maxAge"": 30, ""onlyCreatedByCurrentUser"": false },
                ""grammarFileMappingGroups"": [ { ""targetName"": ""Date"", ""enabled"": true, ""blacklist"": ""a;b"",
                    ""grammarFileMappings"": [ { ""entityID"": ""date/en"", ""enabled"": true, ""grammarFile"": ""date.ecr"", ""confidence"": 0.6 } ] } ],
                ""customMappings"": [ { ""targetName"": ""Customer"", ""documentContentPattern"": ""Acme"", ""enabled"": true, ""metadataSuggestionFilteringPolicy"": ""Liberal"" } ]
            }");
            // Some keys here differ from the property names: "additionalMatchingProperties" must
            // fill MatchOnProperties, and "propertyList" fills PropertyData. handleDuplicates is
            // given as the number 1.
            MatcherConfiguration matcher = JsonConvert.DeserializeObject<MatcherConfiguration>(@"{
                ""enableCaseSensitiveMatch"": false, ""characterWhiteList"": [ ""-"", ""."" ], ""minPatternLength"": 3,
                ""additionalMatchingProperties"": [ { ""term"": ""Product"", ""handleDuplicates"": 1,
                    ""propertyList"": [ { ""property"": { ""Alias"": ""PD.ProductId"" } } ], ""instanceTerms"": [ {} ] } ]
            }");

            Assert.True(custom.Enabled);
            Assert.Equal("Invoices", custom.DisplayName);
            Assert.Equal(0.7, custom.ConfidenceDefault);
            Assert.Equal(IdolConfiguration.DefaultDayMonthDateOrder.DayBeforeMonth, custom.DefaultDateFormat);
            Assert.Equal(30, custom.CustomHistoryFilterSettings.MaxAge);
            Assert.False(custom.CustomHistoryFilterSettings.OnlyCreatedByCurrentUser);
            // MinFrequency is absent from the JSON, so the expected 2 has to come from the class
            // default while the two given history keys are still applied.
            Assert.Equal(2, custom.CustomHistoryFilterSettings.MinFrequency);
            GrammarFileMappingGroup group = Assert.Single(custom.GrammarFileMappingGroups);
            Assert.Equal(("Date", true, "a;b"), (group.TargetName, group.Enabled, group.Blacklist));
            GrammarFileMapping rule = Assert.Single(group.GrammarFileMappings);
            // TangibleChars is also absent from the JSON and is expected to default to an empty
            // string.
            Assert.Equal(("date/en", "date.ecr", 0.6, ""), (rule.EntityID, rule.GrammarFile, rule.Confidence, rule.TangibleChars));
            CustomMapping mapping = Assert.Single(custom.CustomMappings);
            Assert.Equal(("Customer", "Acme", MetadataSuggestionFilteringPolicyDef.Liberal), (mapping.TargetName, mapping.DocumentContentPattern, mapping.MetadataSuggestionFilteringPolicy));

            Assert.False(matcher.EnableCaseSensitiveMatch);
            // The whitelist arrives as one-character strings and is expected back as chars.
            Assert.Equal(new[] { '-', '.' }, matcher.CharacterWhiteList.ToArray());
            Assert.Equal(3, matcher.MinPatternLength);
            MatcherConfiguration.PropertyMatching matching = Assert.Single(matcher.MatchOnProperties);
            // The numeric value 1 is expected to map to RemoveDuplicates.
            Assert.Equal(MatcherConfiguration.PropertyMatching.MatchOnPropertiesDuplicatePolicy.RemoveDuplicates, matching.HandleDuplicates);
            Assert.Equal("PD.ProductId", Assert.Single(matching.PropertyData).Property.Alias);
            Assert.Single(matching.InstanceTerms);
        }
    }
}
