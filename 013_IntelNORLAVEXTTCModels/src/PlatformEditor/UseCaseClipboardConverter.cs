using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Models.Characterization;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;

namespace Intel.NORLAVEX.TTC.Models.PlatformEditor
{
    /// <summary>
    /// Converter for platform characterization to/from a single list<List<string>>
    /// containing the text necessary for setting the clipboard to a CSV text format. 
    /// </summary>
    public class UseCaseClipboardConverter
    {
        //Dictionary from source/use case pairs to the column of text corresponding to their value/limits
        public Dictionary<UseCaseClipboardKey, List<string>> TextMatrix;

        /// <summary>
        /// The character class accepts digits, '-' and '.', so a negative bound like "-5 - 10" can
        /// match, but greedy matching may split hyphens differently; both groups are re-parsed with
        /// TryParse before use.
        /// </summary>
        static readonly Regex RangeRegex = new Regex(@"([\d-\.]+)\s*-\s*([\d-\.]+)", RegexOptions.Compiled);
        /// <summary>
        /// Greedy (.*) takes everything up to the last ';' or ',' followed by a number, so "High,
        /// 2.5" yields name "High" and value "2.5".
        /// </summary>
        static readonly Regex OptionRegex = new Regex(@"(.*)\s*[;,]\s*([\d-\.]+)", RegexOptions.Compiled);

        public UseCaseClipboardConverter()
        {
            // Keys are compared by the custom comparer, so two separately built keys for the same
            // source and use case address one entry.
            TextMatrix = new Dictionary<UseCaseClipboardKey, List<string>>(new UseCaseClipboardKey.EqualityComparer());
        }

        /// <summary>
        /// Extract clipboard data from a useCase and Source.
        /// A write method populates the CSV with data for display.
        /// </summary>
        public void AddEntry(string useCaseName, UseCaseSource ucs)
        {
            //dictionary of useCaseName -> column of text version of that use cases corresponding to this source
            UseCaseClipboardKey key = new UseCaseClipboardKey(ucs.Name, useCaseName);
            // Overwrites any earlier entry for the same source/use case pair.
            TextMatrix[key] = ucs.ToClipboardString();
        }

        /// <summary>
        /// Write clipboard data for all use cases with all sources. 
        /// </summary>
        public List<string>[] GenerateCSVText()
        {
            // Used only as ordered sets of distinct names; the int value carries no meaning.
            Dictionary<string, int> sourceNames = new Dictionary<string, int>();
            Dictionary<string, int> useCaseNames = new Dictionary<string, int>();

            foreach (var key in TextMatrix.Keys)
            {
                sourceNames[key.SourceName] = 1;
                useCaseNames[key.UseCaseName] = 1;
            }

            List<List<string>> csvData = new List<List<string>>();
            List<string> useCaseNameList = useCaseNames.Keys.ToList();
            // Built separately from useCaseNameList so inserting the corner header does not shift
            // the use case list passed to the accumulators.
            List<string> firstRow = useCaseNames.Keys.ToList();
            firstRow.Insert(0, "Source");
            csvData.Add(firstRow);

            foreach (var sourceName in sourceNames.Keys)
            {
                RowAccumulator acc = new RowAccumulator(sourceName, useCaseNameList);

                foreach (var useCaseName in useCaseNames.Keys)
                {
                    UseCaseClipboardKey key = new UseCaseClipboardKey(sourceName, useCaseName);

                    if (TextMatrix.ContainsKey(key))
                    {
                        acc.AddUseCase(useCaseName, TextMatrix[key]);
                    }
                    else
                    {
                        // A source with no entry for a use case gets a single "0.0" cell so every
                        // row keeps one column per use case.
                        acc.AddUseCase(useCaseName, new List<string> { "0.0" });
                    }
                }
                csvData.AddRange(acc.ToStrings());
            }
            return csvData.ToArray();
        }

        /// <summary>
        /// Given part of a ClipData grid, extract the data starting at startrow and ending 
        /// before endBeforeLine for column column
        /// </summary>
        public List<string> ExtractPartialColumn(List<string[]> clipData, int column, int startRow, int endBeforeLine)
        {
            List<string> rows = new List<string>();
            for (int i = startRow; i < endBeforeLine; i++)
            {
                // Throws if any line in the range has fewer than column + 1 cells.
                rows.Add(clipData.ElementAt(i)[column]);
            }
            return rows;
        }

        /// <summary>
        /// Add a use case/source entry from a clip of data.
        /// A separate method populates the CSV with data for display.
        /// </summary>
        public void AddEntryFromClip(string sourceName, string useCaseName, List<string> clip)
        {
            UseCaseClipboardKey key = new UseCaseClipboardKey(sourceName, useCaseName);
            TextMatrix[key] = clip;
        }

        /// <summary>
        /// Given a CSV clipboard of data of the form:
        ///        | UseCase1 | UseCase2 | ... | 
        /// SrcName|  1.0     |   2.0    | ... |
        ///  --------------------------------------------------------------------------
        ///        | UseCase1 | UseCase2 | ... | 
        /// SrcName|  1.0     |   2.0    | ... |
        /// 
        /// For each pair of SrcName and UseCaseN, take this as the pair. 
        /// Each source is separated, as are all use cases for that source.
        /// </summary>
        public void FillFromCSV(List<EditableSource> sources, List<PowerProfileUseCase> useCases, List<string[]> clipData)
        {
            // An empty clip leaves sources, use cases and TextMatrix unchanged.
            if (clipData.Count == 0) return;

            //Find all source names given clipboard data
            List<string> sourceNames = clipData.Where(line => !line[0].Equals(""))
                .Select(line => line[0]).ToList();
            // The first non-empty leftmost cell is assumed to be the corner header; if that cell
            // is empty, a real source name is dropped here instead.
            sourceNames.RemoveAt(0);    // Remove the header in the corner

            //Check that all sources exist
            List<string> existingSourceNames = sources.Select(s => s.Name).ToList();
            List<string> nonexistentSourceNames = sourceNames.Where(sn => !existingSourceNames.Contains(sn)).ToList();
            if(nonexistentSourceNames.Count > 0)
            {
                // Nothing has been changed yet when this throws, since new use cases are created
                // only after the check.
                throw new InvalidDataException("One or more thermal sources in the leftmost column of the clipboard data do not exist in the platform characterization. Please check the source names and try again.");
            }

            //Find all use case names given clipboard data
            List<string> useCaseNames = clipData[0].ToList();
            useCaseNames.RemoveAt(0);   // Remove the header in the corner

            //Create new use cases if necessary
            List<string> existingUseCaseNames = useCases.Select(uc => uc.Name).ToList();
            // New use cases are appended to the caller's list, so the later lookup by name finds
            // them.
            List<string> nonexistentUCNames = useCaseNames.Where(uc => !existingUseCaseNames.Contains(uc)).ToList();
            foreach (var ucname in nonexistentUCNames)
            {
                PowerProfileUseCase uc = new PowerProfileUseCase()
                {
                    Name = ucname,
                    IsDutyCycle = false,
                    UseCaseSources = new List<UseCaseSource>()
                };

                //create sources for the new use case
                foreach (var s in sources.Where(s => s.Type == EditableSourceType.Thermal))
                {
                    // Only thermal sensor sources get a zero-valued entry in a new use case; other
                    // source types have none, so their clip text is skipped when parsing.
                    uc.UseCaseSources.Add(new UseCaseSource()
                    {
                        IsDutyCycle = false,
                        LowerLimit = null,
                        UpperLimit = null,
                        Value = 0.0,
                        Name = s.Name,
                        Options = new List<SourceOption>()
                    });
                }
                useCases.Add(uc);
            }
                
            /* Get the starting lines of each row */
            Dictionary<string, int> sourceStarts = new Dictionary<string, int>();
            Dictionary<string, int> sourceEnds = new Dictionary<string, int>();
            int row = 0;
            string prevSource = null;
            foreach (var line in clipData)
            {
                // Row 0 is the header, so a source name there is ignored; continuation lines with
                // an empty first cell stay in the previous source's block.
                if (line[0] != "" && row != 0)
                {
                    // A source listed twice keeps only its last block start, while the earlier
                    // block's end is overwritten too.
                    sourceStarts[line[0]] = row;
                    if (prevSource != null)
                    {
                        sourceEnds[prevSource] = row;
                    }
                    prevSource = line[0];
                }
                row++;
            }
            if (prevSource != null)
            {
                // The last source's block runs to the end of the clip.
                sourceEnds[prevSource] = row;
            }

            /* Create a mapping from string[source/clip pairs] to List<List<string>> */
            foreach (var kvp in sourceStarts.Where(kvp => sourceEnds.ContainsKey(kvp.Key)))
            {
                // Column i + 1 holds use case i because column 0 carries the source names.
                for (var i = 0; i < useCaseNames.Count; i++)
                {
                    AddEntryFromClip(kvp.Key, useCaseNames[i], 
                                     ExtractPartialColumn(clipData, i + 1, kvp.Value, sourceEnds[kvp.Key]));
                }
            }


            /* Parse the text of each source/use case entry */
            foreach (var kvp in TextMatrix)
            {
                string sourceName = kvp.Key.SourceName;
                string useCaseName = kvp.Key.UseCaseName;
                List<string> text = kvp.Value;

                /* Find useCase and then source within it */
                PowerProfileUseCase ppuc = useCases.FirstOrDefault(ppuc_ => ppuc_.Name == useCaseName);

                if (ppuc != null)
                {
                    UseCaseSource ucs = ppuc.UseCaseSources.FirstOrDefault(s => s.Name == sourceName);
                    if (ucs != null)
                    {
                        ParseValueConstraints(ucs, text);
                    }
                }
            }
        }

        void ParseValueConstraints(UseCaseSource ucs, IReadOnlyList<string> text)
        {
            // An empty column leaves the source untouched rather than resetting it to 0.0.
            if (text.Count == 0) return;

            bool success = false;

            /* Check value */
            double value = 0.0;
            // Plain number, e.g. "3.5", sets Value only; limits and options keep their old
            // contents.
            if (double.TryParse(text[0], out value))
            {
                success = true;
                ucs.Value = value;
            }

            /* Check range */
            if (!success)
            {
                Match m = RangeRegex.Match(text[0]);
                if (m.Success)
                {
                    double min = 0, max = 0;
                    if (double.TryParse(m.Groups[1].ToString(), out min) &&
                        double.TryParse(m.Groups[2].ToString(), out max))
                    {
                        success = true;
                        // A range such as "1.0 - 4.0" clears Value and options and keeps only the
                        // limits.
                        ucs.Value = null;
                        ucs.LowerLimit = min;
                        ucs.UpperLimit = max;
                        ucs.Options?.Clear();
                    }
                }
            }

            /* Check options */
            if (!success && text.Count > 1 && text[1] != "")
            {
                foreach (var txt in text)
                {
                    Match m = OptionRegex.Match(txt);
                    if (m.Success)
                    {
                        var option = new SourceOption()
                        {
                            Name = m.Groups[1].ToString(),
                        };
                        double optionValue = 0;
                        if (double.TryParse(m.Groups[2].ToString(), out optionValue))
                        {
                            option.Value = optionValue;
                            // Existing state is cleared on the first parsed option only, so later
                            // options accumulate.
                            if (!success)
                            {
                                success = true;
                                ucs.UpperLimit = ucs.LowerLimit = ucs.Value = null;
                                ucs.Options.Clear();
                            }
                            ucs.Options.Add(option);
                        }
                    }
                }
            }

            /* Default to 0.0 if no other value was parsed */
            if (!success)
            {
                // Unparseable text resets the source to a plain 0.0 value with no limits or
                // options.
                ucs.UpperLimit = ucs.LowerLimit = null;
                ucs.Value = 0.0;
                ucs.Options?.Clear();
            }
        }
    }
}
