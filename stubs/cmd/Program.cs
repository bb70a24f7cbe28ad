// Stand-in for the Windows command interpreter (cmd.exe, named by %ComSpec%), for running the
// suite's batch files under Mono: "cmd /c <file>.bat <args>" carries out the batch file's lines,
// with %0..%9, %~1..%~9, %~dp0 and %% substituted, each line run as one process. "@echo off",
// "rem" and "::" lines are skipped; nothing else of the batch language is known.
// Mono starts a managed .exe itself, so a line naming one runs as it would on Windows.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Cmd
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2 || !args[0].Equals("/c", StringComparison.OrdinalIgnoreCase))
            {
                Console.Error.WriteLine("usage: cmd /c <file>.bat [arguments]");
                return 1;
            }
            var batch = args[1];
            var batchArgs = new List<string>();
            for (int i = 2; i < args.Length; i++) batchArgs.Add(args[i]);

            if (!File.Exists(batch))
            {
                Console.Error.WriteLine("'" + batch + "' is not recognized as an internal or external command.");
                return 1;
            }

            var code = 0;
            foreach (var raw in File.ReadAllLines(batch))
            {
                var line = raw.Trim();
                if (line.StartsWith("@")) line = line.Substring(1).Trim();
                if (line.Length == 0 || line.StartsWith("::")) continue;
                var lower = line.ToLowerInvariant();
                if (lower == "rem" || lower.StartsWith("rem ") || lower == "echo off") continue;

                var words = Split(Expand(line, batch, batchArgs));
                if (words.Count == 0) continue;
                code = Run(words);
            }
            return code;
        }

        /// <summary>
        /// Substitutes the batch parameters: %0..%9 (quoted when they hold a space, as cmd passes
        /// quoted arguments on), %~0..%~9 without quotes, %~dp0 (the batch file's folder with a
        /// trailing separator) and %% as %.
        /// </summary>
        private static string Expand(string line, string batch, List<string> batchArgs)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < line.Length; i++)
            {
                var c = line[i];
                if (c != '%' || i + 1 >= line.Length)
                {
                    sb.Append(c);
                    continue;
                }
                var rest = line.Substring(i + 1);
                if (rest.StartsWith("%"))
                {
                    sb.Append('%');
                    i += 1;
                }
                else if (rest.StartsWith("~dp0"))
                {
                    var folder = Path.GetDirectoryName(Path.GetFullPath(batch));
                    sb.Append(folder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? folder : folder + Path.DirectorySeparatorChar);
                    i += 4;
                }
                else if (rest.Length >= 2 && rest[0] == '~' && char.IsDigit(rest[1]))
                {
                    sb.Append(Parameter(rest[1] - '0', batch, batchArgs));
                    i += 2;
                }
                else if (char.IsDigit(rest[0]))
                {
                    var value = Parameter(rest[0] - '0', batch, batchArgs);
                    sb.Append(value.Length == 0 || value.IndexOf(' ') >= 0 ? "\"" + value + "\"" : value);
                    i += 1;
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        private static string Parameter(int n, string batch, List<string> batchArgs)
        {
            if (n == 0) return batch;
            return n - 1 < batchArgs.Count ? batchArgs[n - 1] : "";
        }

        /// <summary>
        /// Splits a command line into words at blanks outside double quotes; the quotes go.
        /// </summary>
        private static List<string> Split(string line)
        {
            var words = new List<string>();
            var sb = new StringBuilder();
            var quoted = false;
            var inWord = false;
            foreach (var c in line)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    inWord = true;
                }
                else if ((c == ' ' || c == '\t') && !quoted)
                {
                    if (inWord) words.Add(sb.ToString());
                    sb.Clear();
                    inWord = false;
                }
                else
                {
                    sb.Append(c);
                    inWord = true;
                }
            }
            if (inWord) words.Add(sb.ToString());
            return words;
        }

        private static int Run(List<string> words)
        {
            var arguments = new StringBuilder();
            for (int i = 1; i < words.Count; i++)
            {
                if (i > 1) arguments.Append(' ');
                arguments.Append('"').Append(words[i].Replace("\"", "\\\"")).Append('"');
            }
            var info = new ProcessStartInfo(words[0], arguments.ToString());
            info.UseShellExecute = false;
            try
            {
                using (var p = Process.Start(info))
                {
                    p.WaitForExit();
                    return p.ExitCode;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("'" + words[0] + "': " + e.Message);
                return 1;
            }
        }
    }
}
