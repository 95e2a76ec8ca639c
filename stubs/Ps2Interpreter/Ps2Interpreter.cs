// Stand-in for the drive's PS2 parameter interpreter (a native library in the product): reads the plain PS2 parameter file; the library path is accepted and not loaded.
// File format, one parameter per line: mnemo;type;factory;min;max;decimals;unit;safety;signed;possibleValues
// (possibleValues: empty or value=text|value=text|...; blank lines and lines starting with '#' are skipped).

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Ps2Interpreter
{
    /// <summary>
    /// PS2 parameter interpreter reading the plain PS2 parameter file.
    /// </summary>
    public class Ps2Interpreter : IPs2Interpreter
    {
        private Dictionary<string, Parameter> parameters = new Dictionary<string, Parameter>();
        private bool consistency = true;

        private static readonly Dictionary<string, Parameter.enumType> Types = new Dictionary<string, Parameter.enumType>
        {
            { "BIT", Parameter.enumType.enum_BIT },
            { "ENUM", Parameter.enumType.enum_ENUM },
            { "NUM", Parameter.enumType.enum_NUM },
            { "MIXED", Parameter.enumType.enum_MIXED },
            { "NOVALUE", Parameter.enumType.enum_NovalueDisplayed },
        };

        /// <summary>
        /// Creates the interpreter; the kernel is accepted as the product's constructor takes it.
        /// </summary>
        public Ps2Interpreter(ArchitectureLayer.Kernel kernel)
        {
        }

        /// <inheritdoc/>
        public bool InitializePam(string pamFile, string pamDll, Dictionary<string, ushort> extendedValues)
        {
            Dictionary<string, Parameter> loaded = Load(pamFile);
            if (loaded == null)
            {
                return false;
            }
            parameters = loaded;
            consistency = true;
            if (extendedValues != null)
            {
                foreach (KeyValuePair<string, ushort> pair in extendedValues)
                {
                    if (pair.Key != null && parameters.TryGetValue(pair.Key, out Parameter parameter))
                    {
                        parameter.CurrentValue = pair.Value;
                    }
                }
            }
            return true;
        }

        /// <inheritdoc/>
        public void FinalizePam()
        {
            parameters = new Dictionary<string, Parameter>();
        }

        /// <inheritdoc/>
        public void ResetToFactorySettings()
        {
            foreach (Parameter parameter in parameters.Values)
            {
                parameter.CurrentValue = parameter.FactoryValue;
            }
        }

        /// <inheritdoc/>
        public bool EnableConsistency()
        {
            consistency = true;
            return true;
        }

        /// <inheritdoc/>
        public bool DisableConsistency()
        {
            consistency = false;
            return true;
        }

        /// <inheritdoc/>
        public Parameter.enumType getParameterType(string mnemo)
        {
            Parameter parameter = Find(mnemo);
            return parameter == null ? Parameter.enumType.enum_UNKNOWN : parameter.Type;
        }

        /// <inheritdoc/>
        public int getParameterSafetyType(string mnemo)
        {
            Parameter parameter = Find(mnemo);
            return parameter == null ? 0 : parameter.SafetyType;
        }

        /// <inheritdoc/>
        public bool GetParameterSignedStatus(string mnemo)
        {
            Parameter parameter = Find(mnemo);
            return parameter != null && parameter.Signed;
        }

        /// <inheritdoc/>
        public bool SetParameterCurrentValue(string mnemo, int value)
        {
            Parameter parameter = Find(mnemo);
            if (parameter == null)
            {
                return false;
            }
            if (consistency && !parameter.PossibleValues.ContainsKey(value)
                && (parameter.Type == Parameter.enumType.enum_ENUM || value < parameter.Min || value > parameter.Max))
            {
                return false;
            }
            parameter.CurrentValue = value;
            return true;
        }

        /// <inheritdoc/>
        public bool GetParameterCurrentValue(string mnemo, out int value)
        {
            Parameter parameter = Find(mnemo);
            value = parameter == null ? 0 : parameter.CurrentValue;
            return parameter != null;
        }

        /// <inheritdoc/>
        public int GetParameterCurrentValueDirectGPRead(string mnemo)
        {
            Parameter parameter = Find(mnemo);
            return parameter == null ? 0 : parameter.CurrentValue;
        }

        /// <inheritdoc/>
        public bool GetNumericalParameterDefaultValue(string mnemo, out int value)
        {
            Parameter parameter = Find(mnemo);
            value = parameter == null ? 0 : parameter.FactoryValue;
            return parameter != null;
        }

        /// <inheritdoc/>
        public bool GetNumericalParameterMinMaxValue(string mnemo, out int min, out int max)
        {
            Parameter parameter = Find(mnemo);
            bool valid = parameter != null && parameter.Type != Parameter.enumType.enum_ENUM;
            min = valid ? parameter.Min : 0;
            max = valid ? parameter.Max : 0;
            return valid;
        }

        /// <inheritdoc/>
        public bool GetParameterNumberOfDecimal(string mnemo, out uint decimals)
        {
            Parameter parameter = Find(mnemo);
            decimals = parameter == null ? 0 : (uint)parameter.Decimals;
            return parameter != null;
        }

        /// <inheritdoc/>
        public bool getParameterUnitId(string mnemo, out string unitId)
        {
            Parameter parameter = Find(mnemo);
            unitId = parameter == null ? "" : parameter.Unit;
            return parameter != null;
        }

        /// <inheritdoc/>
        public bool GetParameterProtectionStatus(string mnemo, out bool protection)
        {
            Parameter parameter = Find(mnemo);
            protection = parameter != null && parameter.Protection;
            return parameter != null;
        }

        /// <inheritdoc/>
        public void setParameterProtectionValue(string mnemo, bool protection)
        {
            Parameter parameter = Find(mnemo);
            if (parameter != null)
            {
                parameter.Protection = protection;
            }
        }

        /// <inheritdoc/>
        public bool GetParameterPossibleValues(string mnemo, out Dictionary<int, string> possibleValues)
        {
            possibleValues = GetParameterPossibleValues(mnemo);
            return Find(mnemo) != null && possibleValues.Count > 0;
        }

        /// <inheritdoc/>
        public Dictionary<int, string> GetParameterPossibleValues(string mnemo)
        {
            Parameter parameter = Find(mnemo);
            return parameter == null ? new Dictionary<int, string>() : new Dictionary<int, string>(parameter.PossibleValues);
        }

        /// <inheritdoc/>
        public string TransformRealValueToDisplayedValue(string mnemo, int value)
        {
            Parameter parameter = FindOrThrow(mnemo);
            if (parameter.PossibleValues.TryGetValue(value, out string text))
            {
                return text;
            }
            decimal real = value / Pow10(parameter.Decimals);
            return real.ToString("F" + parameter.Decimals.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        /// <inheritdoc/>
        public int TransformDisplayedValueToRealValue(string mnemo, string displayedValue)
        {
            Parameter parameter = FindOrThrow(mnemo);
            foreach (KeyValuePair<int, string> pair in parameter.PossibleValues)
            {
                if (pair.Value == displayedValue)
                {
                    return pair.Key;
                }
            }
            if (!decimal.TryParse(displayedValue, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal number))
            {
                throw new FormatException("Not a number: '" + displayedValue + "'.");
            }
            return (int)Math.Round(number * Pow10(parameter.Decimals), MidpointRounding.AwayFromZero);
        }

        private Parameter Find(string mnemo)
        {
            return mnemo != null && parameters.TryGetValue(mnemo, out Parameter parameter) ? parameter : null;
        }

        private Parameter FindOrThrow(string mnemo)
        {
            return Find(mnemo) ?? throw new ArgumentException("Unknown parameter '" + mnemo + "'.", nameof(mnemo));
        }

        private static decimal Pow10(int decimals)
        {
            return (decimal)Math.Pow(10, decimals);
        }

        // Reads the file; null when it is missing, unreadable or has a malformed line.
        private static Dictionary<string, Parameter> Load(string pamFile)
        {
            if (string.IsNullOrEmpty(pamFile))
            {
                return null;
            }
            string[] lines;
            try
            {
                lines = File.ReadAllLines(Path.GetFullPath(pamFile, AppContext.BaseDirectory));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return null;
            }
            Dictionary<string, Parameter> loaded = new Dictionary<string, Parameter>();
            foreach (string line in lines)
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith('#'))
                {
                    continue;
                }
                Parameter parameter = ParseLine(line);
                if (parameter == null || !loaded.TryAdd(parameter.Mnemo, parameter))
                {
                    return null;
                }
            }
            return loaded;
        }

        // Parses one line; null when malformed.
        private static Parameter ParseLine(string line)
        {
            string[] f = line.Split(';');
            Parameter p = new Parameter();
            bool ok = f.Length == 10
                && ParseType(f[1], out p.Type)
                && ParseInt(f[2], out p.FactoryValue)
                && ParseInt(f[3], out p.Min)
                && ParseInt(f[4], out p.Max)
                && ParseInt(f[5], out p.Decimals)
                && ParseInt(f[7], out p.SafetyType)
                && bool.TryParse(f[8], out p.Signed);
            if (!ok)
            {
                return null;
            }
            p.Mnemo = f[0];
            p.Unit = f[6];
            p.CurrentValue = p.FactoryValue;
            if (f[9].Length > 0)
            {
                foreach (string item in f[9].Split('|'))
                {
                    string[] kv = item.Split('=');
                    if (kv.Length != 2 || !ParseInt(kv[0], out int key) || !p.PossibleValues.TryAdd(key, kv[1]))
                    {
                        return null;
                    }
                }
            }
            return p;
        }

        private static bool ParseInt(string text, out int value)
        {
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        private static bool ParseType(string text, out Parameter.enumType type)
        {
            return Types.TryGetValue(text, out type);
        }
    }
}
