namespace Reflector.Properties {
    
    
    internal partial class Resources {
        
        /// <summary>
        ///   Looks up a localized string for the stop action.
        /// </summary>
        internal static string Stop {
            get {
                // A null resourceCulture makes the lookup use the current UI culture.
                return ResourceManager.GetString("Stop", resourceCulture);
            }
        }
    }
}
