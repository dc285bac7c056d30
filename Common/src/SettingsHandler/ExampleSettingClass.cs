/*
 * Shows each kind of property the settings reader and writer handle: DateTime, string, int, float
 * and double values under section Test, with and without default text, a whole section as a
 * dictionary, a private property and a static one.
 */
using System;
using System.Collections.Generic;

namespace Common.SettingsHandler
{
    public class ExampleSettingClass:ISettingsClass<ExampleSettingClass>
    {
        [Settings(Section="Test",Key="DateValue")]
        public DateTime DateValue { get; set; }

        [Settings(Section = "Test", Key = "DateValueWithDefault", DefaultValue = "11/23/2015 5:06:01 PM")]
        public DateTime DateValueWithDefault { get; set; }

        [Settings(Section = "Test", Key = "StringValue")]
        public string StringValue { get; set; }

        [Settings(Section = "Test", Key = "StringValueWithDefault",DefaultValue="Default")]
        public string StringValueWithDefault { get; set; }

        [Settings(Section = "Test", Key = "IntValue")]
        public int IntValue { get; set; }

        /// <summary>
        /// The default text is passed to GetSetting and the result converted to int with the
        /// invariant culture, so "12345" becomes 12345.
        /// </summary>
        [Settings(Section = "Test", Key = "IntValueWithDefault", DefaultValue = "12345")]
        public int IntValueWithDefault { get; set; }

        [Settings(Section = "Test", Key = "FloatValue")]
        public float FloatValue { get; set; }

        [Settings(Section = "Test", Key = "FloatValueWithDefault", DefaultValue = "123.345")]
        public float FloatValueWithDefault { get; set; }

        [Settings(Section = "Test", Key = "DoubleValue")]
        public double DoubleValue { get; set; }

        [Settings(Section = "Test", Key = "DoubleValueWithDefault", DefaultValue = "123.456")]
        public double DoubleValueWithDefault { get; set; }

        /// <summary>
        /// With no Key, the handler reads every key of section Test_1 into this dictionary and, on
        /// write, rewrites the section from it.
        /// </summary>
        [Settings(Section = "Test_1")]
        public Dictionary<string, string> StringDictionary { get; set; }

        /// <summary>
        /// Private, but still found because the handler searches non-public members;
        /// PublicPrivateProperty exposes it.
        /// </summary>
        [Settings(Section = "Test", Key = "PrivateProperty")]
        private string PrivateProperty {get;set;}

        public string PublicPrivateProperty
        {
          get { return PrivateProperty; }
          set { PrivateProperty = value; }
        }

        /// <summary>
        /// Static, so the value read is set on the type and shared by every instance.
        /// </summary>
        [Settings(Section = "Test", Key = "StaticProperty")]
        public static string StaticProperty
        { get; set; }
    }
}
