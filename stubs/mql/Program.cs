// Stand-in for MetaEditor's MQL4 compiler (mql.exe), a Windows-only MetaQuotes tool that cannot be had
// here; called the same way: mql.exe "<file>.mq4" /i:<include folder>[ <flags>]. It checks that brackets
// (), [] and braces {} balance outside string/char literals and comments, that each #include <name> is in
// the include folder and each #include "name" beside the source. It prints "<file>(<line>,<col>) : error
// <n>: <text>" per problem, then "<n> error(s), 0 warning(s)"; with no error it writes <file>.ex4 beside
// the source (a header line + the source bytes) and exits 0, else it exits 1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace MQL
{
    /// <summary>
    /// Checks one MQL4 source file and writes its .ex4
    /// </summary>
    public class SourceChecker
    {
        #region Fields

        /// <summary>error numbers, one per kind of problem</summary>
        private const int UnexpectedClosing = 1, NotClosed = 2, IncludeNotFound = 3, CannotOpenSource = 4, Unterminated = 5;

        private readonly string m_file;
        private readonly string m_includeFolder;
        private readonly List<Tuple<int, int, int, string>> m_errors = new List<Tuple<int, int, int, string>>();

        #endregion

        #region Constructors

        /// <summary>
        /// 
        /// </summary>
        /// <param name="file">.mq4 source file</param>
        /// <param name="includeFolder">folder searched for #include &lt;name&gt;</param>
        public SourceChecker(string file, string includeFolder)
        {
            m_file = file;
            m_includeFolder = includeFolder;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Check the source, print the errors, write the .ex4 when there is none
        /// </summary>
        /// <returns>process exit code</returns>
        public int Compile()
        {
            string text = null;

            try { text = File.ReadAllText(m_file); }
            catch (Exception ex) { AddError(1, 1, CannotOpenSource, "cannot open source file (" + ex.Message + ")"); }

            if (text != null) Check(text);

            foreach (var e in m_errors.OrderBy(e => e.Item1).ThenBy(e => e.Item2))
                Console.WriteLine("{0}({1},{2}) : error {3}: {4}", m_file, e.Item1, e.Item2, e.Item3, e.Item4);

            Console.WriteLine("{0} error(s), 0 warning(s)", m_errors.Count);

            if (m_errors.Count > 0) return 1;

            byte[] header = Encoding.ASCII.GetBytes("EX4 stand-in, compiled from " + Path.GetFileName(m_file) + "\n");
            File.WriteAllBytes(Path.ChangeExtension(m_file, ".ex4"), header.Concat(File.ReadAllBytes(m_file)).ToArray());
            return 0;
        }

        /// <summary>
        /// Scan the text: comments, literals, preprocessor includes and brackets
        /// </summary>
        /// <param name="text"></param>
        private void Check(string text)
        {
            var open = new Stack<Tuple<char, int, int>>();
            text += "\n";                           // a literal still open at the end is closed by a line end
            char state = 'c';                       // c code, l line comment, b block comment, " string, ' char
            int line = 1, col = 1, startLine = 0, startCol = 0;
            bool lineStart = true, escaped = false;

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                char next = i + 1 < text.Length ? text[i + 1] : '\0';

                if (state == 'c')
                {
                    if (lineStart && c == '#') CheckInclude(text, i, line, col);
                    if (!char.IsWhiteSpace(c)) lineStart = false;

                    if (c == '/' && (next == '/' || next == '*')) { state = next == '/' ? 'l' : 'b'; startLine = line; startCol = col; i++; col++; }
                    else if (c == '"' || c == '\'') { state = c; startLine = line; startCol = col; }
                    else if ("([{".IndexOf(c) >= 0) open.Push(Tuple.Create(c, line, col));
                    else if (")]}".IndexOf(c) >= 0) Close(open, "([{"[")]}".IndexOf(c)], c, line, col);
                }
                else if (state == 'l') { if (c == '\n') state = 'c'; }
                else if (state == 'b') { if (c == '*' && next == '/') { state = 'c'; i++; col++; } }
                else if (escaped) escaped = false;
                else if (c == '\\') escaped = true;
                else if (c == state) state = 'c';
                else if (c == '\n') { AddError(startLine, startCol, Unterminated, state == '"' ? "unterminated string literal" : "unterminated character literal"); state = 'c'; }

                if (c == '\n') { line++; col = 1; lineStart = true; }
                else col++;
            }

            if (state == 'b') AddError(startLine, startCol, Unterminated, "unterminated comment");

            foreach (var o in open) AddError(o.Item2, o.Item3, NotClosed, "'" + o.Item1 + "' - bracket is not closed");
        }

        /// <summary>
        /// Match a closing bracket; openers left open above its match are reported
        /// </summary>
        private void Close(Stack<Tuple<char, int, int>> open, char opener, char c, int line, int col)
        {
            if (!open.Any(o => o.Item1 == opener))
            {
                AddError(line, col, UnexpectedClosing, "'" + c + "' - unexpected closing bracket");
                return;
            }

            while (open.Peek().Item1 != opener)
            {
                var o = open.Pop();
                AddError(o.Item2, o.Item3, NotClosed, "'" + o.Item1 + "' - bracket is not closed before '" + c + "' at (" + line + "," + col + ")");
            }
            open.Pop();
        }

        /// <summary>
        /// Check that an #include file exists
        /// </summary>
        private void CheckInclude(string text, int index, int line, int col)
        {
            int eol = text.IndexOf('\n', index);
            Match m = Regex.Match((eol < 0 ? text.Substring(index) : text.Substring(index, eol - index)).TrimEnd(), @"^#\s*include\s*(?:<([^>]*)>|""([^""]*)"")");
            if (!m.Success) return;

            bool system = m.Groups[1].Success;
            string name = system ? m.Groups[1].Value : m.Groups[2].Value;
            string folder = system ? m_includeFolder : Path.GetDirectoryName(Path.GetFullPath(m_file));

            if (!File.Exists(Path.Combine(folder, name.Trim())))
                AddError(line, col, IncludeNotFound, "'" + name + "' - cannot open include file (looked in " + folder + ")");
        }

        /// <summary>
        /// Record one error
        /// </summary>
        private void AddError(int line, int col, int code, string text)
        {
            m_errors.Add(Tuple.Create(line, col, code, text));
        }

        #endregion
    }

    /// <summary>
    /// mql.exe "&lt;file&gt;.mq4" /i:&lt;include folder&gt;[ &lt;flags&gt;]
    /// </summary>
    public static class Program
    {
        #region Functions

        /// <summary>
        /// Entry point; the include folder is everything after /i: up to the end or the next " /"
        /// (default: the include folder beside mql.exe); other flags are ignored
        /// </summary>
        public static int Main(string[] args)
        {
            Match m = Regex.Match(string.Join(" ", args.Skip(1)), @"/i:(.*?)(?= /|$)", RegexOptions.IgnoreCase);
            string includeFolder = m.Success ? m.Groups[1].Value.Trim().Trim('"') : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "include");

            return new SourceChecker(args.Length > 0 ? args[0].Trim('"') : "", includeFolder).Compile();
        }

        #endregion
    }
}
