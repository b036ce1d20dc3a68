namespace Core.Shared.Interfaces.Configuration
{
    /// <summary>
    /// Base of the configuration roots that are loaded from and saved to JSON.
    /// </summary>
    public class ConfigurationModel
    {
        #region Interface

        /// <summary>
        /// Called once the values are in place, with the path they were loaded from or are meant
        /// for.
        /// </summary>
        public virtual void OnLoaded(string path)
        {
        }

        #endregion
    }
}
