/*
 * Writes the plaintext to a temporary UTF-8 file and an INI-style config naming the grammar files
 * and entities, then runs the external grammar tool on them with a timeout. It pulls the XML block
 * out of the tool's standard output and turns each MATCH element into an EntityAnnotation, grouped
 * by its EntityName. The Offset values the tool reports are treated as byte offsets into the file,
 * including its byte order mark, and are converted to character offsets into the plaintext.
 * ResolvedGrammarInfoExtractorToolPath must be set before calling GetIdolResultUsingGrammars.
 * Failures while running the tool or loading its XML are reported through addMsg and give an empty
 * dictionary instead of an exception.
 */
namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.Eduction {

    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
    using CyviRel.SimpleLog;

    /// <summary>
    /// Runs external executables, e.g. IDOL
    /// </summary>
    public class IdolEductionRunner {
        readonly AddMsgDelegate addMsg;
        readonly uint timeoutInSeconds;
        readonly double defaultConfidence;
        readonly string entitySourceName;
        /// <summary>
        /// Used both as the executable and, through its directory, as the working directory of the
        /// started process.
        /// </summary>
        public string ResolvedGrammarInfoExtractorToolPath { get; set; }

        public IdolEductionRunner(AddMsgDelegate addMsg, uint timeoutInSeconds, double defaultConfidence = 0, string entitySourceName = "") {
            this.addMsg = addMsg;
            // A zero timeout becomes 10 seconds, since WaitForExit(0) would give up at once.
            this.timeoutInSeconds = timeoutInSeconds == 0 ? 10 : timeoutInSeconds;
            this.defaultConfidence = defaultConfidence;
            this.entitySourceName = entitySourceName;
        }

        public ConcurrentDictionary<string, List<EntityAnnotation>> GetIdolResultUsingGrammars(IdolEductionInvocationConfiguration configuration, string tangibleCharsList, string plaintext) {
            // Only file names are passed to the tool: "dir/a.ecr" becomes "a.ecr". Entity order
            // follows the HashSet's enumeration order, which also sets the Entity0, Entity1…
            // numbering below.
            string grammars = string.Join(",", configuration.GrammarFiles.Select((g) => Path.GetFileName(g)));
            string entityFields = string.Join(",", configuration.Entities);

            ConcurrentDictionary<string, List<EntityAnnotation>> resultByConceptName = new ConcurrentDictionary<string, List<EntityAnnotation>>();
            string idolResult = "";
            string command = "";
            // Overwritten at the next step by the bytes actually on disk, so the offsets are
            // decoded against exactly what the tool read.
            var fullUtf8Text = Encoding.UTF8.GetBytes(plaintext);
            var utf8ByteOrderMark = 0;

            string tempTextFile = "";
            string tempConfigFile = "";
            try {
                tempTextFile = Path.GetTempFileName();
                File.WriteAllText(tempTextFile, plaintext, Encoding.UTF8);
                fullUtf8Text = File.ReadAllBytes(tempTextFile);
                // Checks the first three bytes for the UTF-8 byte order mark that Encoding.UTF8
                // writes, so its length can be taken off the offsets later.
                if (fullUtf8Text[0] == 0xef && fullUtf8Text[1] == 0xbb && fullUtf8Text[2] == 0xbf)
                    utf8ByteOrderMark = 3; // https://docs.microsoft.com/en-us/dotnet/api/system.text.encoding.utf8?view=netcore-3.1
                tempConfigFile = Path.GetTempFileName();
                string newLine = System.Environment.NewLine;
                File.WriteAllText(tempConfigFile, "[Eduction]" + newLine);
                File.AppendAllText(tempConfigFile, "ResourceFiles=" + grammars + newLine);
                int i = 0;
                foreach (var e in configuration.Entities) {
                    // For entities "a" and "b" this writes "Entity0=a", "EntityField0=FIELD0",
                    // "Entity1=b" and "EntityField1=FIELD1".
                    File.AppendAllText(tempConfigFile, "Entity" + i.ToString() + "=" + e + newLine);
                    File.AppendAllText(tempConfigFile, "EntityField" + i.ToString() + "=FIELD" + i.ToString() + newLine);
                    i++;
                }

                // The TangibleCharacters line is written only when a list is given.
                if (!string.IsNullOrEmpty(tangibleCharsList))
                    File.AppendAllText(tempConfigFile, "TangibleCharacters=" + tangibleCharsList + newLine);

                command = "e -q -l edklib.kgt -i \"" + tempTextFile + "\"  -c \"" + tempConfigFile + "\" ";
                // The third argument, "grammars:entities", appears only in the timeout warning.
                idolResult = ExecuteShellCommand(ResolvedGrammarInfoExtractorToolPath, command, grammars + ":" + entityFields);
            }
            catch (Exception ex) {
                // Any failure leaves idolResult empty, so the method returns the empty dictionary
                // below.
                addMsg.Invoke("Error when trying to execute language analyzer: " + ex.ToString(), VerbosityOptions.Error);
            }
            finally {
                // Runs even after a failure. File.Exists is false for "", so a temp file that was
                // never created is skipped.
                if (File.Exists(tempTextFile))
                    File.Delete(tempTextFile);
                if (File.Exists(tempConfigFile))
                    File.Delete(tempConfigFile);
            }

            // Output is empty after a timeout, because ExecuteShellCommand clears it, or after an
            // exception above.
            if (string.IsNullOrEmpty(idolResult)) {
                return resultByConceptName;
            }

            string xmlResult = ExtractXml(idolResult);

            XmlDocument doc = new XmlDocument();

            try {
                doc.LoadXml(xmlResult);
            }
            catch (Exception e) {
                StringBuilder errorBuilder = new StringBuilder("Error: Creating XML report from IDOL failed. Perhaps there was a bad parameter for IDOL Eduction which is the root cause?")
                .AppendLine("Tried to execute IDOL Eduction as follows:")
                .AppendLine(ResolvedGrammarInfoExtractorToolPath + " " + command)
                .AppendLine("IDOL output:")
                .AppendLine(idolResult)
                .AppendLine("XML exception:")
                .AppendLine(e.ToString());
                addMsg.Invoke(errorBuilder.ToString(), VerbosityOptions.Error);
                return resultByConceptName;
            }

            // The three BOM bytes decode to one character, so offset is 1 when a BOM is present
            // and 0 otherwise.
            int offset = utf8ByteOrderMark > 0 ? Encoding.UTF8.GetString(fullUtf8Text, 0, utf8ByteOrderMark).Length : 0;
            foreach (XmlNode entityNode in doc.GetElementsByTagName("MATCH")) {
                string conceptName = entityNode.Attributes["EntityName"].InnerText;
                string normalizedValue = entityNode.SelectSingleNode("NORMALIZED_TEXT").InnerText;
                var originalTextNode = entityNode.SelectSingleNode("ORIGINAL_TEXT");
                // Without ORIGINAL_TEXT the normalized text is used, and its length also sets the
                // end offset.
                string originalValue = originalTextNode != null ? originalTextNode.InnerText : normalizedValue;
                int startOffset = int.Parse(entityNode.Attributes["Offset"].InnerText);
                int startCharacterOffset = Encoding.UTF8.GetString(fullUtf8Text, 0, startOffset).Length - offset;
                var entityResult = new EntityAnnotation(normalizedValue,
                                            conceptName,
                                            entitySourceName,
                                            startCharacterOffset,
                                            startCharacterOffset + originalValue.Length,
                                            defaultConfidence);
                // The annotation keeps the normalized value, and its first occurrence gets the
                // text as written in the document.
                entityResult.Occurrences[0].Text = originalValue;
                if (!resultByConceptName.ContainsKey(conceptName))
                    resultByConceptName[conceptName] = new List<EntityAnnotation>();
                resultByConceptName[conceptName].Add(entityResult);
            }

            // IDOL string offsets are byte offsets, so we need to convert them to character offsets
            return resultByConceptName;
        }

        /// <summary>
        /// Runs the tool without a shell and collects standard output line by line, with a newline
        /// after each line. On a timeout the process is killed and "" is returned, so partial
        /// output is never parsed. A non-zero exit code is only logged, and the output is still
        /// returned.
        /// </summary>
        private string ExecuteShellCommand(string cmdPath, string arguments, string info) {
            string output = "";
            using (var process = new Process()) {
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.Arguments = arguments;
                process.StartInfo.FileName = cmdPath;
                process.StartInfo.WorkingDirectory = Path.GetDirectoryName(cmdPath);
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.StandardOutputEncoding = Encoding.UTF8;

                // Runs on a background thread for each line. The final call at end of stream has
                // null Data and adds only a newline.
                process.OutputDataReceived += (sender, args) => output += args.Data + System.Environment.NewLine;

                process.Start();
                process.BeginOutputReadLine();

                if (!process.WaitForExit((int)(timeoutInSeconds * 1000))) {
                    string timeOutInfo = $"Grammar file rule processing ({info}) did not finish in time. Cancelling it after {timeoutInSeconds}s.";
                    addMsg.Invoke(timeOutInfo, VerbosityOptions.Warning);

                    try {
                        process.Kill();
                        // Waits for the redirected output to end, so no line is appended after
                        // it is cleared below.
                        process.WaitForExit();
                    }
                    catch (Exception e) {
                        addMsg.Invoke("Problems with killing the grammar tool process: " + e.ToString(), VerbosityOptions.Error);
                    }
                    finally {
                        // In finally, so the output is cleared even if Kill throws.
                        output = "";
                    }
                } else {
                    // Calling the parameterless overload after the timed wait lets the
                    // asynchronous output handlers finish, so no trailing lines are lost.
                    process.WaitForExit();
                    if (process.ExitCode != 0) {
                        addMsg.Invoke("Grammar file rule process exited with code: " + process.ExitCode.ToString(), VerbosityOptions.Error);
                    }
                }
            }
            return output;
        }

        // Needed when the output contains extra text 
        // before starting the element (where the XML Prolog
        // should always be) <?xml version = "1.0" encoding = "utf-8" standalone = "yes" ?>
        private string ExtractXml(string data) {
            // Set on a line starting with "<?xml version=" (case-insensitive) and cleared after a
            // line exactly equal to "</MATCHLIST>". Lines in between are joined without
            // separators. Blank lines are skipped, and a later prolog starts appending again.
            bool isXMLTagFound = false;
            string extractedXML = "";
            using (StringReader reader = new StringReader(data)) {
                string readLine = string.Empty;
                do {
                    readLine = reader.ReadLine();
                    // ReadLine returns null at the end, and this check skips it before the loop
                    // condition ends the loop.
                    if (!string.IsNullOrWhiteSpace(readLine)) {
                        if (readLine.ToLowerInvariant().StartsWith("<?xml version=")) {
                            isXMLTagFound = true;
                        }
                        if (isXMLTagFound) {
                            extractedXML += readLine;
                        }
                        if (readLine.Equals("</MATCHLIST>")) {
                            isXMLTagFound = false;
                        }
                    }
                } while (readLine != null);
            }
            // Gives "" when no prolog line is found, which makes LoadXml fail and takes the logged
            // error path.
            return extractedXML;
        }
    }
}
