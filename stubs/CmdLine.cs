// Small working replacement for the CmdLine library, which no registry serves (see README.md),
// written from its callers: CommandLine.Tokenize, CommandArgument.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CmdLine
{
    /// <summary>
    /// One token of the command line: a command ("/name", "-name" or "--name") or a parameter.
    /// </summary>
    public sealed class CommandArgument
    {
        public CommandArgument(string token)
        {
            Token = token;
            string prefix = token.StartsWith("--", StringComparison.Ordinal) ? "--"
                : token.StartsWith("-", StringComparison.Ordinal) || token.StartsWith("/", StringComparison.Ordinal) ? token.Substring(0, 1)
                : null;
            if (prefix != null && token.Length > prefix.Length)
            {
                Command = token.Substring(prefix.Length);
            }
            else
            {
                Value = token;
            }
        }

        public string Token { get; }

        public string Command { get; }

        public string Value { get; }

        public bool IsCommand()
        {
            return Command != null;
        }

        public bool IsParameter()
        {
            return Value != null;
        }
    }

    public static class CommandLine
    {
        /// <summary>
        /// Tokenizes the given arguments, or without them the program's own, less its path.
        /// </summary>
        public static List<CommandArgument> Tokenize(params string[] args)
        {
            if (args == null || args.Length == 0)
            {
                args = Environment.GetCommandLineArgs().Skip(1).ToArray();
            }
            return args.Select(arg => new CommandArgument(arg)).ToList();
        }
    }
}
