using System;
using System.Collections.Generic;

namespace Common.CommandLine
{
    /// <summary>
    /// The parameters a program takes on its command line, by name without regard to case.
    /// </summary>
    public class CommandLineParameterModel
    {
        internal readonly Dictionary<string, KeyValuePair<ParameterOccurance, string>> Parameters =
            new Dictionary<string, KeyValuePair<ParameterOccurance, string>>(StringComparer.OrdinalIgnoreCase);

        public void AddParameter(string name, ParameterOccurance occurance, string defaultValue, string description)
        {
            Parameters[name] = new KeyValuePair<ParameterOccurance, string>(occurance, defaultValue);
        }
    }
}
