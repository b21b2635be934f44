using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors
{

    /// <summary>
    /// Collapses annotations whose occurrences normalize to the same key and orders the results by
    /// first appearance.
    /// </summary>
    public class DefaultMerger<T> : IMerger<T>
        where T : EntityAnnotation
    {
        public DefaultMerger() : this(t => t.Text)
        {
        }

        public DefaultMerger(Func<EntityAnnotationOccurrence, string> normalizer)
        {
            Normalizer = normalizer;
        }

        public Func<EntityAnnotationOccurrence, string> Normalizer { get; set; }

        /// <summary>
        /// Merges the annotations whose occurrences have the same normalized value.
        /// </summary>
        public virtual List<T> Merge(List<T> input)
        {
            var normalized = new List<T>();
            // key: normalized, value: merged annotation
            var dict = new Dictionary<string, T>();

            foreach (var annotation in input)
            {
                foreach (var occurrence in annotation.Occurrences)
                {
                    var normalizedValue = this.Normalizer(occurrence);
                    // An annotation with several occurrences can land under several keys, each
                    // getting its own clone that still holds all its occurrences.
                    if (!dict.ContainsKey(normalizedValue))
                    {
                        dict.Add(normalizedValue, (T)annotation.Clone());
                    }
                    else
                    {
                        var existingAnnotation = dict[normalizedValue];
                        var occurrences = existingAnnotation.Occurrences;
                        // now find occurrences referring to the same text as this one
                        var occurrenceFound = false;
                        foreach (var refOccurrence in occurrences)
                        {
                            // Only an identical Begin and End counts as the same occurrence;
                            // overlapping spans are kept apart.
                            if (occurrence.Begin == refOccurrence.Begin && occurrence.End == refOccurrence.End)
                            {
                                occurrenceFound = true;
                                refOccurrence.Sources.AddRange(occurrence.Sources);
                                // Sources is never empty here, because the incoming sources were
                                // just added, so Max cannot throw.
                                refOccurrence.Confidence = Math.Max(
                                    refOccurrence.Confidence,
                                    refOccurrence.Sources.Max(x => x.Confidence));
                                break;
                            }
                        } // loop

                        if (!occurrenceFound)
                        {
                            occurrences.Add((EntityAnnotationOccurrence)occurrence.Clone());
                        } // else

                    } // else
                }// loop

            } // loop

            normalized.AddRange(dict.Values);

            foreach (var item in normalized)
            {
                try
                {
                    // Collapses whitespace runs to one space, e.g. "Acme \n Oy" becomes "Acme Oy".
                    // On a timeout the text stays as it was.
                    item.Text = new Regex("\\s+", RegexOptions.None, TimeSpan.FromSeconds(2))
                            .Replace(item.Text, " ");
                }
                catch (RegexMatchTimeoutException)
                {
                }

                // Max and the Occurrences[0] sort below both throw if an annotation has no
                // occurrences.
                item.Confidence = item.Occurrences.Max(x => x.Confidence);
                // sort the occurrences by their position in the text
                item.Occurrences.Sort((o1, o2) => o1.Begin.CompareTo(o2.Begin));
            }

            // Sort the EntityAnnotation results by the index of the first occurrence 
            // so that the frontend displays them in the same order as they appear in the text
            normalized.Sort((o1, o2) => o1.Occurrences[0].Begin.CompareTo(o2.Occurrences[0].Begin));
            return normalized;
        } // method
    } // class
}// namespace
