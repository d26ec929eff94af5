/*
 * Stand-in for SQL Server's T-SQL parser front end: splits T-SQL text into tokens (identifiers,
 * [bracketed] names, N'strings', numbers, @variables, @@globals, operators) for Session.cs.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GARLAVEX.Stubs.SqlServer
{
    enum K { Word, QId, Str, Num, Var, Glob, Op }

    class Tok
    {
        public K K;
        public string S;
        public int Pos;
        public string U { get { return S.ToUpperInvariant(); } }
        public bool Is(string w) { return K == K.Word && string.Equals(S, w, StringComparison.OrdinalIgnoreCase); }
        public bool Op(string o) { return K == K.Op && S == o; }
        public bool IsName { get { return K == K.Word || K == K.QId; } }
        public override string ToString() { return S; }
    }

    class SqlError : Exception
    {
        public int Number;
        public SqlError(int number, string msg) : base(msg) { Number = number; }
    }

    static class Lexer
    {
        public static List<Tok> Lex(string s)
        {
            var list = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && s[i + 1] == '*')
                {
                    int depth = 0;
                    while (i < n)
                    {
                        if (s[i] == '/' && i + 1 < n && s[i + 1] == '*') { depth++; i += 2; }
                        else if (s[i] == '*' && i + 1 < n && s[i + 1] == '/') { i += 2; if (--depth == 0) break; }
                        else i++;
                    }
                    continue;
                }
                int start = i;
                // Double quotes always delimit an identifier here, whereas SQL Server reads them
                // that way only with QUOTED_IDENTIFIER on.
                if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"';
                    var sb = new StringBuilder(); i++;
                    while (i < n)
                    {
                        if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; }
                        sb.Append(s[i++]);
                    }
                    list.Add(new Tok { K = K.QId, S = sb.ToString(), Pos = start });
                    continue;
                }
                if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\''))
                {
                    if (c != '\'') i++;
                    var sb = new StringBuilder(); i++;
                    // An unclosed string ends silently at the end of the text here, whereas SQL
                    // Server rejects it with an unclosed quotation mark error.
                    while (i < n)
                    {
                        if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
                        sb.Append(s[i++]);
                    }
                    list.Add(new Tok { K = K.Str, S = sb.ToString(), Pos = start });
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
                {
                    if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
                    {
                        i += 2; while (i < n && Uri.IsHexDigit(s[i])) i++;
                    }
                    else
                    {
                        while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                        if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+'))
                        { i += 2; while (i < n && char.IsDigit(s[i])) i++; }
                    }
                    list.Add(new Tok { K = K.Num, S = s.Substring(start, i - start), Pos = start });
                    continue;
                }
                if (c == '@')
                {
                    bool glob = i + 1 < n && s[i + 1] == '@';
                    i += glob ? 2 : 1;
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$' || s[i] == '@')) i++;
                    list.Add(new Tok { K = glob ? K.Glob : K.Var, S = s.Substring(start, i - start), Pos = start });
                    continue;
                }
                if (char.IsLetter(c) || c == '_' || c == '#')
                {
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$')) i++;
                    list.Add(new Tok { K = K.Word, S = s.Substring(start, i - start), Pos = start });
                    continue;
                }
                string two = i + 1 < n ? s.Substring(i, 2) : "";
                if (two == "<>" || two == "!=" || two == ">=" || two == "<=" || two == "!<" || two == "!>" || two == "+=" || two == "-=" || two == "||")
                {
                    list.Add(new Tok { K = K.Op, S = two, Pos = start }); i += 2; continue;
                }
                list.Add(new Tok { K = K.Op, S = c.ToString(), Pos = start }); i++;
            }
            return list;
        }
    }
}
