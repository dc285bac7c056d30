/*
 * Parses command-line arguments of the form name=value into _parameters, checked against the model
 * that the derived class supplies. Every argument must name a parameter the model knows.
 * Afterwards any optional parameter that was not given takes its default, and a missing required
 * one throws.
 */
using System;
using System.Collections.Specialized;

namespace Common.CommandLine
{
    /// <summary>
    /// Base of a batch program: reads "name=value" arguments against the program's parameter model.
    /// </summary>
    public abstract class BatchExecutionBase
    {
        protected NameValueCollection _parameters = new NameValueCollection();

        /// <summary>
        /// Initialize, and through it CreateCommandLineModel, runs inside this constructor, before
        /// a derived constructor body, so an override must not depend on fields that body sets.
        /// </summary>
        protected BatchExecutionBase(string[] args)
        {
            Initialize(args);
        }

        public abstract CommandLineParameterModel CreateCommandLineModel();

        protected virtual void Initialize(string[] args)
        {
            var model = CreateCommandLineModel();

            foreach (var arg in args)
            {
                // The split is at the first '=', so "INPUT=a=b.txt" gives name "INPUT" and value
                // "a=b.txt". Only the name is trimmed, and a repeated name keeps its last value.
                var separator = arg.IndexOf('=');
                if (separator < 0)
                {
                    throw new ArgumentException("Argument '" + arg + "' is not of the form name=value.");
                }
                var name = arg.Substring(0, separator).Trim();
                if (!model.Parameters.ContainsKey(name))
                {
                    throw new ArgumentException("Unknown parameter '" + name + "'.");
                }
                _parameters[name] = arg.Substring(separator + 1);
            }

            foreach (var parameter in model.Parameters)
            {
                // "x=" stores an empty string, which is not null and so counts as given.
                if (_parameters[parameter.Key] != null) continue;
                if (parameter.Value.Key == ParameterOccurance.Required)
                {
                    throw new ArgumentException("Required parameter '" + parameter.Key + "' is missing.");
                }
                _parameters[parameter.Key] = parameter.Value.Value;
            }
        }
    }
}
