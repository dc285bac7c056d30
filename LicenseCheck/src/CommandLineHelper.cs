/*
 * Turns four optional named command-line parameters into three strings and a validation mode,
 * which Main reads after construction. Initialize calls base.Initialize first, because that call
 * fills _parameters, and only then copies the values out.
 */
using System;
using Common.CommandLine;

namespace LicenseCheck
{
    internal class CommandLineHelper : BatchExecutionBase
    {
        private const string FeaturesKey = "features";
        private const string FeatureVersionsKey = "featureversions";
        private const string LicenseLocationKey = "licenselocation";
        private const string LicenseValidationModeKey = "validationmode";

        internal string Features { get; private set; }
        internal string FeatureVersions { get; private set; }
        internal string LicenseLocation { get; private set; }
        internal LicenseValidationMode ValidationMode { get; private set; }

        public override CommandLineParameterModel CreateCommandLineModel()
        {
            var model = new CommandLineParameterModel();
            model.AddParameter(FeaturesKey, ParameterOccurance.Optional, "", " ");
            model.AddParameter(FeatureVersionsKey, ParameterOccurance.Optional, "", " ");
            model.AddParameter(LicenseLocationKey, ParameterOccurance.Optional, "", " ");
            model.AddParameter(LicenseValidationModeKey, ParameterOccurance.Optional, "", " ");

            return model;
        }

        public CommandLineHelper(string[] args) : base(args)
        {
        }

        protected override void Initialize(string[] args)
        {
            // With no arguments, parsing is skipped. The string properties stay null and
            // ValidationMode keeps its default, Complete.
            if (args == null || args.Length == 0) return;

            base.Initialize(args);

            // A missing parameter becomes an empty string, so Main can split it without a null
            // check.
            Features = _parameters[FeaturesKey] ?? string.Empty;
            FeatureVersions = _parameters[FeatureVersionsKey] ?? string.Empty;
            LicenseLocation = _parameters[LicenseLocationKey] ?? string.Empty;
            // The parse ignores case, so "existsonly" gives ExistsOnly. An unrecognised value
            // throws.
            ValidationMode =
                (LicenseValidationMode) Enum.Parse(typeof (LicenseValidationMode), _parameters[LicenseValidationModeKey], true);
        }
    }
}
