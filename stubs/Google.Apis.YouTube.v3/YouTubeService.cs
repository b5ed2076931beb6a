// Stand-in for the YouTube Data API v3 client library (not served by any registry here): the
// service on the Google.Apis client, with the live broadcast and live stream resources.
using System.Collections.Generic;
using Google.Apis.Services;

namespace Google.Apis.YouTube.v3
{
	public class YouTubeService : BaseClientService
	{
		public YouTubeService(BaseClientService.Initializer initializer) : base(initializer)
		{
			LiveBroadcasts = new LiveBroadcastsResource(this);
			LiveStreams = new LiveStreamsResource(this);
		}

		public override IList<string> Features
		{
			get { return new string[0]; }
		}

		public override string Name
		{
			get { return "youtube"; }
		}

		public override string BaseUri
		{
			get { return BaseUriOverride ?? "https://www.googleapis.com/youtube/v3/"; }
		}

		public override string BasePath
		{
			get { return "youtube/v3/"; }
		}

		public virtual LiveBroadcastsResource LiveBroadcasts { get; }

		public virtual LiveStreamsResource LiveStreams { get; }

		/// <summary>The OAuth 2.0 scopes the service asks for.</summary>
		public class Scope
		{
			/// <summary>Manage the user's YouTube account.</summary>
			public const string Youtube = "https://www.googleapis.com/auth/youtube";
		}
	}
}
