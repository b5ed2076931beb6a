/*
 * Holds the settings of one live stream, which the setup window and its destination page fill in,
 * plus a mapping from encoding type to the protocol string a service expects.
 */
namespace Reflector
{
    public class LiveStreamData
    {
        #region Enums
        public enum LiveStreamAudience
        {
            Public = 0,
            Private = 1,
            Unlisted = 2,
        }

        public enum LiveStreamDestinationTypes
        {
            Unknown = 0,
            YouTube = 1,
        }

        public enum LiveStreamEncodingTypes
        {
            Unknown = 0,
            RealTime = 1,
        }
        #endregion Enums

        #region Fields
        public LiveStreamAudience Audience;
        public string Description;
        public LiveStreamDestinationTypes DestinationType;
        public LiveStreamEncodingTypes EncodingType;
        public bool IsLiveStreamPrepared;
        public string Name;
        public string StreamEndpoint;
        public string StreamName;
        /// <summary>
        /// Starts true, whereas IsLiveStreamPrepared defaults to false.
        /// </summary>
        public bool IsUserAuthenticated = true;
        #endregion Fields

        #region Public Static Methods
        public static string ConvertEncodingTypeToStringForService(LiveStreamEncodingTypes encodingType)
        {
            // Only RealTime maps to "rtmp"; Unknown or any other value leaves this null, so
            // callers must handle a null result.
            string encodingString = null;

            switch (encodingType)
            {
                case LiveStreamEncodingTypes.RealTime:
                    encodingString = "rtmp";
                    break;
            }

            return encodingString;
        }
        #endregion Public Static Methods
    }
}
