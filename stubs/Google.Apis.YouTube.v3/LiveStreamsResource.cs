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

		/// <summary>GET liveStreams: the streams with the given id.</summary>
		public class ListRequest : YouTubeRequest<LiveStreamListResponse>
		{
			public ListRequest(IClientService service, string part) : base(service, part)
			{
			}

			[RequestParameter("id", RequestParameterType.Query)]
			public virtual string Id { get; set; }

			public override string MethodName
			{
				get { return "list"; }
			}

			public override string HttpMethod
			{
				get { return "GET"; }
			}

			public override string RestPath
			{
				get { return "liveStreams"; }
			}

			protected override void InitParameters()
			{
				base.InitParameters();
				AddQueryParameter("id", false);
			}
		}

		/// <summary>POST liveStreams: creates the stream given as the body.</summary>
		public class InsertRequest : YouTubeRequest<LiveStream>
		{
			public InsertRequest(IClientService service, LiveStream body, string part) : base(service, part)
			{
				Body = body;
			}

			private LiveStream Body { get; set; }

			protected override object GetBody()
			{
				return Body;
			}

			public override string MethodName
			{
				get { return "insert"; }
			}

			public override string HttpMethod
			{
				get { return "POST"; }
			}

			public override string RestPath
			{
				get { return "liveStreams"; }
			}
		}
	}
}
