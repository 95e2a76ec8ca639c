// Stand-in for the drive's PS2 parameter interpreter (a native library in the product): one parameter read from the plain PS2 parameter file.

using System.Collections.Generic;

namespace Ps2Interpreter
{
    /// <summary>
    /// One parameter of the PS2 parameter file, with its kept current value and protection.
    /// </summary>
    public class Parameter
    {
        /// <summary>
        /// Kind of a parameter.
        /// </summary>
        public enum enumType
        {
            /// <summary>Bit parameter.</summary>
            enum_BIT,
            /// <summary>Enumerated parameter.</summary>
            enum_ENUM,
            /// <summary>Numerical parameter.</summary>
            enum_NUM,
            /// <summary>Numerical parameter with some named values.</summary>
            enum_MIXED,
            /// <summary>Parameter whose value is not displayed.</summary>
            enum_NovalueDisplayed,
            /// <summary>Unknown parameter.</summary>
            enum_UNKNOWN
        }

        /// <summary>
        /// EEPROM zone of the drive (used by the brick only).
        /// </summary>
        public enum enumEEPROMGPZoneType
        {
            /// <summary>Configuration 0 zone.</summary>
            enumEEPROMGPZoneType_ZONE_CONFIG0,
            /// <summary>Configuration 1 zone.</summary>
            enumEEPROMGPZoneType_ZONE_CONFIG1,
            /// <summary>Configuration 2 zone.</summary>
            enumEEPROMGPZoneType_ZONE_CONFIG2,
            /// <summary>Communication 1 zone.</summary>
            enumEEPROMGPZoneType_ZONE_COM1,
            /// <summary>Communication 2 zone.</summary>
            enumEEPROMGPZoneType_ZONE_COM2,
            /// <summary>Configuration 0 zone, CNF0 number.</summary>
            enumEEPROMGPZoneType_ZONE_CONFIG0_NUM_CNF0,
            /// <summary>Configuration 1 zone, access.</summary>
            enumEEPROMGPZoneType_ZONE_CONFIG1_ACCESS,
            /// <summary>Configuration 1 zone, CNF0 number.</summary>
            enumEEPROMGPZoneType_ZONE_CONFIG1_NUM_CNF0,
            /// <summary>Configuration 2 zone, access.</summary>
            enumEEPROMGPZoneType_ZONE_CONFIG2_ACCESS,
            /// <summary>Configuration 2 zone, CNF0 number.</summary>
            enumEEPROMGPZoneType_ZONE_CONFIG2_NUM_CNF0,
            /// <summary>Communication zone, CNF0 number.</summary>
            enumEEPROMGPZoneType_ZONE_COM_NUM_CNF0
        }

        /// <summary>Mnemonic of the parameter.</summary>
        public string Mnemo;

        /// <summary>Kind of the parameter.</summary>
        public enumType Type;

        /// <summary>Factory value.</summary>
        public int FactoryValue;

        /// <summary>Minimum value.</summary>
        public int Min;

        /// <summary>Maximum value.</summary>
        public int Max;

        /// <summary>Number of decimals of the displayed value.</summary>
        public int Decimals;

        /// <summary>Unit id (may be empty).</summary>
        public string Unit;

        /// <summary>Safety type.</summary>
        public int SafetyType;

        /// <summary>Whether the value is signed.</summary>
        public bool Signed;

        /// <summary>Named values (value to text), never null.</summary>
        public Dictionary<int, string> PossibleValues = new Dictionary<int, string>();

        /// <summary>Current value.</summary>
        public int CurrentValue;

        /// <summary>Protection status.</summary>
        public bool Protection;
    }
}
