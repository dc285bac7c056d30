/*
 * Runs LicenseCheck.exe as a separate Mono process and checks its exit code and output. The
 * expected codes are 2 when the licence server refuses, 3 for an unknown feature name and 1 for
 * parameter errors. The stub licence client refuses everything, so no run can succeed. The last
 * test exercises BatchExecutionBase directly, in process.
 */
using System;
using System.Diagnostics;
using System.IO;
using Common.CommandLine;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Runs the built LicenseCheck.exe under Mono, as a user does, and reads its exit code.
    /// </summary>
    public class LicenseCheckTests
    {
        private static int Run(string arguments, out string output)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LicenseCheck.exe");
            // The exe path is quoted so that a base directory with spaces stays one argument.
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(start))
            {
                // All output is read before WaitForExit, so a full output pipe cannot block the
                // child process while the test waits for it.
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Theory]
        [InlineData("Complete")]
        [InlineData("ExistsOnly")]
        public void KnownFeatureIsRefusedByTheLicenceServer(string mode)
        {
            // Both modes end in 2, because the stub client refuses both HasFeature and CheckOut.
            Assert.Equal(2, Run("features=Core featureversions=1.0 licenselocation=27000@localhost validationmode=" + mode, out _));
        }

        [Fact]
        public void UnknownFeatureOrNoArgumentsAnswerTheirCodes()
        {
            Assert.Equal(3, Run("features=NoSuchFeature validationmode=Complete", out _));
            // With no arguments at all, the run is a parameter error.
            Assert.Equal(1, Run("", out _));
        }

        [Theory]
        [InlineData("features=Core validationmode=Sometimes", "Sometimes")]
        [InlineData("features=Core validationmode=Complete colour=red", "colour")]
        [InlineData("features=Core validationmode=Complete loose", "loose")]
        public void BadArgumentsAreParameterErrorsWithTheirMessage(string arguments, string named)
        {
            // The message on standard output must name the bad value, the unknown parameter or the
            // argument that has no '='.
            Assert.Equal(1, Run(arguments, out var output));
            Assert.Contains(named, output);
        }

        [Fact]
        public void SeveralFeaturesStopAtTheFirstUnknownName()
        {
            // Features are separated by ';'. An unknown name gives 3 even after a known one, so
            // all names are expected to be checked before any licence is asked for.
            Assert.Equal(3, Run("features=NoSuchFeature;Core validationmode=Complete", out _));
            Assert.Equal(3, Run("features=Core;NoSuchFeature featureversions=2.0 validationmode=Complete", out _));
            // Parameter names and the mode value are matched without regard to case, and the empty
            // entry between ";;" is not reported as an unknown name.
            Assert.Equal(2, Run("FEATURES=Core;;Core VALIDATIONMODE=existsonly", out _));
        }

        private class RequiredModel : BatchExecutionBase
        {
            public RequiredModel(string[] args) : base(args)
            {
            }

            /// <summary>
            /// Exposes the parsed values so the test can read them.
            /// </summary>
            public string this[string name] => _parameters[name];

            public override CommandLineParameterModel CreateCommandLineModel()
            {
                var model = new CommandLineParameterModel();
                model.AddParameter("input", ParameterOccurance.Required, null, "input file");
                model.AddParameter("mode", ParameterOccurance.Optional, "fast", "mode");
                return model;
            }
        }

        [Fact]
        public void RequiredParameterMustBeGivenAndOptionalTakesItsDefault()
        {
            // The required "input" is missing, so construction throws naming it, even though
            // "mode" is valid.
            var error = Assert.Throws<ArgumentException>(() => new RequiredModel(new[] { "mode=slow" }));
            Assert.Contains("input", error.Message);

            // Only the first '=' splits, so the value keeps its own '='. "INPUT" matches "input",
            // and a name the model lacks reads as null.
            var parsed = new RequiredModel(new[] { "INPUT=a=b.txt" });
            Assert.Equal("a=b.txt", parsed["input"]);
            Assert.Equal("fast", parsed["mode"]);
            Assert.Null(parsed["other"]);
        }
    }
}
