// Stand-in for the YouTube Data API v3 client library (not served by any registry here): the
// liveBroadcasts resource and its list, insert, bind and transition requests.
using Google.Apis.Services;
using Google.Apis.Util;
using Google.Apis.YouTube.v3.Data;

namespace Google.Apis.YouTube.v3
{
	/// <summary>
	/// The library's liveBroadcasts resource also has delete and update requests, which this stub
	/// lacks.
	/// </summary>
	public class LiveBroadcastsResource
	{
		private readonly IClientService service;

		public LiveBroadcastsResource(IClientService service)
		{
			this.service = service;
		}

		public virtual ListRequest List(string part)
		{
			return new ListRequest(service, part);
		}

		public virtual InsertRequest Insert(LiveBroadcast body, string part)
		{
			return new InsertRequest(service, body, part);
		}

		public virtual BindRequest Bind(string id, string part)
		{
			return new BindRequest(service, id, part);
		}

		public virtual TransitionRequest Transition(TransitionRequest.BroadcastStatusEnum broadcastStatus, string id, string part)
		{
			return new TransitionRequest(service, broadcastStatus, id, part);
		}

		/// <summary>GET liveBroadcasts: the items with the given id.</summary>
		public class ListRequest : YouTubeListRequest<LiveBroadcastListResponse>
		{
			/// <summary>
			/// Only an id filter is offered. The library's ListRequest also takes mine,
			/// broadcastStatus, maxResults and pageToken, which this stub cannot send.
			/// </summary>
			public ListRequest(IClientService service, string part) : base(service, part, "liveBroadcasts")
			{
			}
		}

		/// <summary>POST liveBroadcasts: creates the item given as the body.</summary>
		public class InsertRequest : YouTubeInsertRequest<LiveBroadcast>
		{
			public InsertRequest(IClientService service, LiveBroadcast body, string part) : base(service, body, part, "liveBroadcasts")
			{
			}
		}

		/// <summary>POST liveBroadcasts/bind: binds the broadcast to the stream StreamId names.</summary>
		public class BindRequest : YouTubeRequest<LiveBroadcast>
		{
			public BindRequest(IClientService service, string id, string part) : base(service, part)
			{
				Id = id;
			}

			[RequestParameter("id", RequestParameterType.Query)]
			public virtual string Id { get; private set; }

			[RequestParameter("streamId", RequestParameterType.Query)]
			public virtual string StreamId { get; set; }

			public override string MethodName
			{
				get { return "bind"; }
			}

			public override string HttpMethod
			{
				get { return "POST"; }
			}

			public override string RestPath
			{
				get { return "liveBroadcasts/bind"; }
			}

			protected override void InitParameters()
			{
				base.InitParameters();
				AddQueryParameter("id", true);
				AddQueryParameter("streamId", false);
			}
		}

		/// <summary>POST liveBroadcasts/transition: moves the broadcast to the given status.</summary>
		public class TransitionRequest : YouTubeRequest<LiveBroadcast>
		{
			public TransitionRequest(IClientService service, BroadcastStatusEnum broadcastStatus, string id, string part) : base(service, part)
			{
				BroadcastStatus = broadcastStatus;
				Id = id;
			}

			public enum BroadcastStatusEnum
			{
				[StringValue("complete")]
				Complete,
				[StringValue("live")]
				Live,
				[StringValue("testing")]
				Testing
			}

			[RequestParameter("broadcastStatus", RequestParameterType.Query)]
			public virtual BroadcastStatusEnum BroadcastStatus { get; private set; }

			[RequestParameter("id", RequestParameterType.Query)]
			public virtual string Id { get; private set; }

			public override string MethodName
			{
				get { return "transition"; }
			}

			public override string HttpMethod
			{
				get { return "POST"; }
			}

			public override string RestPath
			{
				get { return "liveBroadcasts/transition"; }
			}

			protected override void InitParameters()
			{
				base.InitParameters();
				AddQueryParameter("broadcastStatus", true);
				AddQueryParameter("id", true);
			}
		}
	}
}
