// Stand-in for the drive's PS2 parameter interpreter (a native library in the product): interface of the plain-file interpreter.

using System.Collections.Generic;

namespace Ps2Interpreter
{
    /// <summary>
    /// PS2 parameter interpreter.
    /// </summary>
    public interface IPs2Interpreter
    {
        /// <summary>Loads the parameter file and applies the extended values; false when it cannot be loaded.</summary>
        bool InitializePam(string pamFile, string pamDll, Dictionary<string, ushort> extendedValues);

        /// <summary>Drops what was loaded.</summary>
        void FinalizePam();

        /// <summary>Sets every current value back to its factory value.</summary>
        void ResetToFactorySettings();

        /// <summary>Enables the consistency check of set values.</summary>
        bool EnableConsistency();

        /// <summary>Disables the consistency check of set values.</summary>
        bool DisableConsistency();

        /// <summary>Gets the type of a parameter (enum_UNKNOWN when unknown).</summary>
        Parameter.enumType getParameterType(string mnemo);

        /// <summary>Gets the safety type of a parameter (0 when unknown).</summary>
        int getParameterSafetyType(string mnemo);

        /// <summary>Gets whether a parameter is signed (false when unknown).</summary>
        bool GetParameterSignedStatus(string mnemo);

        /// <summary>Sets the current value of a parameter; false when unknown or refused.</summary>
        bool SetParameterCurrentValue(string mnemo, int value);

        /// <summary>Gets the current value of a parameter.</summary>
        bool GetParameterCurrentValue(string mnemo, out int value);

        /// <summary>Gets the current value of a parameter (0 when unknown).</summary>
        int GetParameterCurrentValueDirectGPRead(string mnemo);

        /// <summary>Gets the factory value of a parameter.</summary>
        bool GetNumericalParameterDefaultValue(string mnemo, out int value);

        /// <summary>Gets the minimum and maximum of a non-ENUM parameter.</summary>
        bool GetNumericalParameterMinMaxValue(string mnemo, out int min, out int max);

        /// <summary>Gets the number of decimals of a parameter.</summary>
        bool GetParameterNumberOfDecimal(string mnemo, out uint decimals);

        /// <summary>Gets the unit id of a parameter.</summary>
        bool getParameterUnitId(string mnemo, out string unitId);

        /// <summary>Gets the protection status of a parameter.</summary>
        bool GetParameterProtectionStatus(string mnemo, out bool protection);

        /// <summary>Sets the protection status of a parameter.</summary>
        void setParameterProtectionValue(string mnemo, bool protection);

        /// <summary>Gets a copy of the possible values of a parameter; true when it has some.</summary>
        bool GetParameterPossibleValues(string mnemo, out Dictionary<int, string> possibleValues);

        /// <summary>Gets a copy of the possible values of a parameter (empty when unknown).</summary>
        Dictionary<int, string> GetParameterPossibleValues(string mnemo);

        /// <summary>Transforms a real value into its displayed text.</summary>
        string TransformRealValueToDisplayedValue(string mnemo, int value);

        /// <summary>Transforms a displayed text into its real value.</summary>
        int TransformDisplayedValueToRealValue(string mnemo, string displayedValue);
    }
}
