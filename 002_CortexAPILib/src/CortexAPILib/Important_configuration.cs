using Newtonsoft.Json;

namespace CortexAPILib
{
    #region Important Configuration
    /// <summary>
    /// Configuration values: route, name and edition.
    /// </summary>
    public class Important_configuration
    {
        /// <summary>
        /// Json.NET maps these by property name, so renaming one changes the expected JSON key.
        /// </summary>
        public string route { get; set; }
        public string Name { get; set; }
        public string edition { get; set; }
    }
    #endregion
}
