/*
 * Gathers entity annotations from plain text. Organization extraction is the only source it runs,
 * and only when ExtractOrganizations is true; otherwise it returns an empty list.
 */
using System.Collections.Generic;
using System.Globalization;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Organization;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors
{
    public class EntityExtractor
    {
        private readonly uint timeoutInSeconds;

        public string SourceName { get; set; }

        public bool ExtractOrganizations { get; set; } = true;

        public EntityExtractor(uint timeoutInSeconds = 10)
        {
            // A zero timeout is replaced with the default, so new EntityExtractor(0) behaves like
            // new EntityExtractor(10).
            this.timeoutInSeconds = timeoutInSeconds == 0 ? 10 : timeoutInSeconds;
        }

        public IList<EntityAnnotation> ExtractEntities(
            string plainText, string filePath,
            CultureInfo cultureInfo)
        {
            var entitiesList = new List<EntityAnnotation>();

            if (ExtractOrganizations)
            {
                // A new extractor is built on every call from the current SourceName and timeout,
                // so a change to SourceName takes effect on the next call.
                var organizationExtractor =
                        new OrganizationExtractor(SourceName, timeoutInSeconds);

                entitiesList.AddRange(
                        organizationExtractor.ExtractEntities(
                                plainText,
                                filePath,
                                cultureInfo));
            }

            return entitiesList;
        } // method
    } // class
}
