/*
 * Contract for combining a list of annotations into a merged list.
 */
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
using System.Collections.Generic;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors
{
    public interface IMerger<T> where T : EntityAnnotation
    {
        List<T> Merge(List<T> input);
    }
}
