/*
 * Turns regular-expression matches into entity annotations and reports progress through the
 * supplied log delegate. AnnotateIfMatched only tests whether a pattern matches anywhere and then
 * emits one annotation that carries a value supplied by the caller. FindMatches emits an
 * annotation for each kept match, taking the text of a named group and optionally applying date
 * post-processing followed by normalization. Both methods read per-call options and fall back to
 * this class's defaults. Exceptions raised while matching are caught and logged, so the caller
 * receives whatever annotations were collected before the failure.
 */
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Date;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Normalization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using static CyviRel.ExternalConnectors.Libs.EntityExtractors.EntityExtractionOptions;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors
{
    public class RegularExpressionMatcher
    {
        private readonly SimpleLog.AddMsgDelegate addMsg;
        private readonly string entitySourceName;
        /// <summary>
        /// The normalizer is given the same log delegate, so its messages go to the same log.
        /// </summary>
        private readonly Normalizer normalizer;

        /// <summary>
        /// This is used whenever the options give a confidence of zero or less; it defaults to 0.
        /// </summary>
        public double DefaultConfidence { get; set; }

        public TimeSpan DefaultTimeout { get; set; } = TimeSpan.FromSeconds(10);

        /// <summary>
        /// With the default name, a pattern that has no group called "value" yields an empty group
        /// for every match, and FindMatches keeps nothing. A null or blank name makes FindMatches
        /// use the whole match instead.
        /// </summary>
        public string NamedCapturingGroup { get; set; } = "value";

        /// <summary>
        /// Singleline lets the dot match line breaks, so patterns can span lines.
        /// </summary>
        public RegexOptions DefaultRegexOptions { get; set; } = RegexOptions.Singleline;

        /// <summary>
        /// Decides whether log messages include the matched value and confidence, or only the
        /// annotation type.
        /// </summary>
        private bool LogSensitiveInformation { get; }

        public RegularExpressionMatcher(SimpleLog.AddMsgDelegate addMsg, string entitySourceName = "") 
        {
            this.addMsg = addMsg;
            this.entitySourceName = entitySourceName;
            normalizer = new Normalizer(this.addMsg);
        }

        /// <summary>
        /// Checks only whether the pattern matches at least once. The result is at most one
        /// annotation, holding outputValue with positions -1 and -1 because no location is
        /// recorded.
        /// </summary>
        public List<EntityAnnotation> AnnotateIfMatched(
            string pattern, string input,
            string outputValue, string annotationType, EntityExtractionOptions options = null)
        {
            var returnList = new List<EntityAnnotation>();

            // A blank outputValue returns an empty list before the pattern is even run.
            if (String.IsNullOrWhiteSpace(outputValue))
            {
                return returnList;
            }

            try
            {
                var extractionOptions = options ?? new EntityExtractionOptions();

                // The comparison with == true treats a null blacklist as blocking nothing.
                if (extractionOptions.Blacklist?.Contains(outputValue) == true)
                {
                    return returnList;
                }

                var match = Regex.Match(
                        input, 
                        pattern,
                        extractionOptions.RegexOptions ?? DefaultRegexOptions,
                        extractionOptions.Timeout ?? DefaultTimeout);

                // For example, options with Confidence 0.8 give 0.8, while options with Confidence
                // 0 give DefaultConfidence.
                var confidence = extractionOptions.Confidence > 0
                        ? extractionOptions.Confidence
                        : DefaultConfidence;

                if (match.Success)
                {
                    if (LogSensitiveInformation)
                    {
                        addMsg(
                            $"Regexp suggesting: \"{annotationType}\" = \"{outputValue}\" " +
                            $"({confidence})",
                            SimpleLog.VerbosityOptions.Informative);
                    }
                    else
                    {
                        addMsg(
                            $"Regexp suggesting: \"{annotationType}\"",
                            SimpleLog.VerbosityOptions.Informative);
                    }

                    returnList.Add(new EntityAnnotation(
                            outputValue, annotationType,
                            entitySourceName,
                            -1, -1,
                            confidence));
                }
            }
            catch (RegexMatchTimeoutException)
            {
                // A timeout is logged through ReportTimeoutException and the empty list is
                // returned.
                ReportTimeoutException(annotationType, pattern);
            }
            catch (Exception e)
            {
                ReportException(e);
            }

            return returnList;
        }

        /// <summary>
        /// Steps for each match are: take the group value, apply date post-processing, then
        /// normalize, filter, log and build the annotation. Post-processing runs first, so the
        /// normalizer sees the date parser's output.
        /// </summary>
        public List<EntityAnnotation> FindMatches(
                string pattern, string input,
                string annotationType,
                EntityExtractionOptions options = null)
        {
            var returnList = new List<EntityAnnotation>();


            try
            {
                var extractionOptions = options ?? new EntityExtractionOptions();

                var matches = Regex.Matches(
                        input, 
                        pattern,
                        extractionOptions.RegexOptions ?? DefaultRegexOptions,
                        extractionOptions.Timeout ?? DefaultTimeout);

                var confidence = extractionOptions.Confidence > 0
                        ? extractionOptions.Confidence
                        : DefaultConfidence;

                foreach (Match match in matches)
                {
                    // Only kept annotations count toward the limit. With MatchLimit 3, the loop
                    // stops once three annotations are kept, however many matches were skipped
                    // before them.
                    if(returnList.Count == extractionOptions.MatchLimit)
                    {
                        break;
                    }

                    // Cancellation is checked once per match. The resulting
                    // OperationCanceledException is caught below and logged in the same way as a
                    // timeout.
                    extractionOptions.CancellationToken?.ThrowIfCancellationRequested();

                    var group = !String.IsNullOrWhiteSpace(NamedCapturingGroup)
                            ? match.Groups[NamedCapturingGroup]
                            : match as Group;

                    string value = group.Value;
                    // An empty group value, such as an optional group that did not take part in
                    // the match, is skipped without any log entry.
                    if (!string.IsNullOrEmpty(value) ) 
                    {
                        string formattedValue = value;
                        // Apply extra post-processing for dates
                        if ( extractionOptions.PostProcessing == RegexParsePostProcessing.FinnishDatesWritten)
                        {
                            formattedValue = DateParser.ParseWrittenFinnishDate(formattedValue);
                        }
                        else if ( extractionOptions.PostProcessing == RegexParsePostProcessing.LooseUsDates)
                        {
                            formattedValue = DateParser.ParseLooseUsDate(formattedValue);
                        }

                        // A blank NormalizationCode leaves the value unchanged; otherwise the
                        // culture from the options is passed along with it.
                        if (!String.IsNullOrWhiteSpace(extractionOptions.NormalizationCode))
                        {
                            formattedValue = normalizer.NormalizeValue(
                                    formattedValue, extractionOptions.NormalizationCode,
                                    extractionOptions.CultureInfo);
                        }

                        // If the formatted value is null the value does not pass some formatting test or such i.e. is 
                        // not a legit BIC. If the value is blacklisted, we want to block it as well. 
                        if ((formattedValue == null ||
                                extractionOptions.Blacklist?.Contains(value) == true))
                        {
                            if (LogSensitiveInformation)
                            {
                                addMsg(
                                    $"Regexp blocked suggesting: \"{annotationType}\" = \"{value}\"",
                                    SimpleLog.VerbosityOptions.Debug);
                            }
                            else
                            {
                                addMsg(
                                    $"Regexp blocked a suggestion of type \"{annotationType}\"",
                                    SimpleLog.VerbosityOptions.Debug);
                            }
                            // A blocked match is skipped without counting toward MatchLimit.
                            continue;
                        } // if

                        if (LogSensitiveInformation)
                        {
                            addMsg(
                                $"Regexp suggesting: \"{annotationType}\" = \"{value}\" " +
                                $"({confidence})",
                                SimpleLog.VerbosityOptions.Informative);
                        }
                        else
                        {
                            addMsg(
                                $"Regexp suggesting: \"{annotationType}\"",
                                SimpleLog.VerbosityOptions.Informative);
                        }

                        // With indices assigned, the span is the group's start and end-exclusive
                        // position; a group at index 10 with length 5 gives 10 and 15. The
                        // annotation text is the formatted value, and the next line overwrites the
                        // first occurrence's text with the raw group value.
                        var entityAnnotation = extractionOptions.AssignIndices
                                ? new EntityAnnotation(
                                        formattedValue, annotationType,
                                        entitySourceName,
                                        group.Index, group.Index + group.Length,
                                        confidence)
                                : new EntityAnnotation(
                                        formattedValue, annotationType,
                                        entitySourceName,
                                        -1, -1,
                                        confidence);

                        // Set the original text
                        entityAnnotation.Occurrences[0].Text = value;

                        returnList.Add(entityAnnotation);
                    }                    
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is reported with the same timeout message, and the annotations
                // collected so far are returned.
                ReportTimeoutException(annotationType, pattern);
            }
            catch (RegexMatchTimeoutException)
            {
                ReportTimeoutException(annotationType, pattern);
            }
            catch (Exception e)
            {
                ReportException(e);
            }

            return returnList;
        }

        private void ReportTimeoutException(
                string annotationType,
                string pattern)
        {
            // The pattern is cut to its first 50 characters. An 80-character pattern shows 50
            // characters followed by "...", and shorter patterns also get "..." appended.
            addMsg(
                $"Custom rule processing ({annotationType}) did not finish in time; cancelled it. " +
                $"(Pattern: {pattern.Substring(0, Math.Min(50, pattern.Length))}...)",
                SimpleLog.VerbosityOptions.Exception);
        }

        private void ReportException(Exception e)
        {
            // The full exception text, including its stack trace, is logged at Error level.
            addMsg(
                $"Error while trying to evaluate regexp: {e.ToString()}",
                SimpleLog.VerbosityOptions.Error);

        }
    } // class
}
