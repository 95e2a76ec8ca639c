namespace ATV71Dtm.Services.Common.ParametersManagerTools
{
    /// <summary>
    /// Which parameters may be written at the moment (gating of the parameters while the motor runs).
    /// </summary>
    public enum ParametersWritableState
    {
        /// <summary>
        /// All parameters are writable.
        /// </summary>
        Full,

        /// <summary>
        /// The motor is running: configuration parameters are read-only.
        /// </summary>
        Terminalcommand,

        /// <summary>
        /// The drive is in forced local mode.
        /// </summary>
        Modbus
    }
}
