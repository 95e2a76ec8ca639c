/*
 * Holds a flag that starts true and an optional configuration id that starts with no value;
 * IGPInhibateGPUpdate exposes both read-only, while this class also lets them be set.
 */
namespace Ps2ParametersManager
{
    public class GPInhibateGPUpdate : IGPInhibateGPUpdate
    {
        public bool InhibateGPUpdate
        {
            get { return inhibateGPUpdate; }
            set { inhibateGPUpdate = value; }
        }

        public Ps2ParametersManagerBrick.eConfId? ConfId
        {
            get
            {
                return configurationId;
            }
            set
            {
                configurationId = value;
            }
        }

        private bool inhibateGPUpdate = true;
        private Ps2ParametersManagerBrick.eConfId? configurationId = null;
    }
}
