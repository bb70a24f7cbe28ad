/*
 * Splits command-line arguments into dash-prefixed options, each with at most one value, and plain
 * positional arguments. Parse returns null instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace PDFDietProcess.classes
{
    public class CommandLineParser
    {
        public Dictionary<string, string> Dic = new Dictionary<string, string>();
        public List<string> List = new List<string>();

        public CommandLineParser()
        {
        }

        public static CommandLineParser Parse(string[] args)
        {
            try
            {
                var c = new CommandLineParser();

                string lastKey = "";

                foreach (var arg in args)
                {
                    // An argument starting with - opens a key with an empty value. For example,
                    // -in a.pdf b.pdf -v gives Dic {-in: a.pdf, -v: empty} and List [b.pdf].
                    if (arg.StartsWith("-"))
                    {
                        lastKey = arg;
                        // Dictionary.Add throws on a repeated key, so a duplicated option makes
                        // Parse return null.
                        c.Dic.Add(arg, "");
                        continue;
                    }

                    if (string.IsNullOrEmpty(lastKey))
                    {
                        c.List.Add(arg);
                        continue;
                    }

                    c.Dic[lastKey] = arg;
                    lastKey = "";
                }

                return c;

            }
            catch (Exception ex)
            {
            }
            return null;
        }
    }
}
