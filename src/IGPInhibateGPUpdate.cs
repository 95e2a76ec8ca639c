namespace Ps2ParametersManager
{
    /// <summary>
    /// Consumers only read these; the concrete class adds the setters.
    /// </summary>
    public interface IGPInhibateGPUpdate
    {
        /// <summary>
        /// Inhibates GP changes
        /// </summary>
        bool InhibateGPUpdate { get; }

         /// <summary>
        /// Id GP associated to the change
        /// </summary>
        Ps2ParametersManagerBrick.eConfId? ConfId { get; }
    }
}
