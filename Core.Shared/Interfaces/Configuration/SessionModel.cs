using Newtonsoft.Json;

namespace Core.Shared.Interfaces.Configuration
{
    /// <summary>
    /// Base of the session roots: what one running instance keeps between runs.
    /// </summary>
    public class SessionModel : ConfigurationModel
    {
        #region Properties

        /// <summary>
        /// This instance holds the session; only the master saves it.
        /// </summary>
        [JsonIgnore]
        public bool IsMaster { get; private set; }

        #endregion

        #region Interface

        public void SetIsMaster(bool isMaster)
        {
            IsMaster = isMaster;
        }

        #endregion
    }
}
