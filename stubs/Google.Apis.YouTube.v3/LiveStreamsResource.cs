// Stand-in for the YouTube Data API v3 client library (not served by any registry here): the
// liveStreams resource and its list and insert requests.
using Google.Apis.Services;
using Google.Apis.Util;
using Google.Apis.YouTube.v3.Data;

namespace Google.Apis.YouTube.v3
{
	public class LiveStreamsResource
	{
		private readonly IClientService service;

		public LiveStreamsResource(IClientService service)
		{
			this.service = service;
		}

		public virtual ListRequest List(string part)
		{
			return new ListRequest(service, part);
		}

		public virtual InsertRequest Insert(LiveStream body, string part)
		{
			return new InsertRequest(service, body, part);
		}

		/// <summary>GET liveStreams: the items with the given id.</summary>
		public class ListRequest : YouTubeListRequest<LiveStreamListResponse>
		{
			public ListRequest(IClientService service, string part) : base(service, part, "liveStreams")
			{
			}
		}

		/// <summary>POST liveStreams: creates the item given as the body.</summary>
		public class InsertRequest : YouTubeInsertRequest<LiveStream>
		{
			public InsertRequest(IClientService service, LiveStream body, string part) : base(service, body, part, "liveStreams")
			{
			}
		}
	}
}
