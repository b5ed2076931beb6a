// Stand-in for the YouTube Data API v3 client library (not served by any registry here): the
// base of its requests, a Google.Apis request that carries the resource parts to return.
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;

namespace Google.Apis.YouTube.v3
{
	public abstract class YouTubeRequest<TResponse> : ClientServiceRequest<TResponse>
	{
		protected YouTubeRequest(IClientService service, string part) : base(service)
		{
			Part = part;
			// The overrides only declare parameters, so they can run before the subclass sets its values.
			InitParameters();
		}

		/// <summary>The comma-separated resource parts the response carries (and, for writes, the request sets).</summary>
		[RequestParameter("part", RequestParameterType.Query)]
		public virtual string Part { get; private set; }

		protected override void InitParameters()
		{
			base.InitParameters();
			AddQueryParameter("part", true);
		}

		/// <summary>Declares a query parameter of this request to Google.Apis, which checks and sends it.</summary>
		protected void AddQueryParameter(string name, bool isRequired)
		{
			RequestParameters.Add(name, new Parameter { Name = name, IsRequired = isRequired, ParameterType = "query" });
		}
	}

	/// <summary>GET on a resource: the items with the given id.</summary>
	public abstract class YouTubeListRequest<TResponse> : YouTubeRequest<TResponse>
	{
		private readonly string resource;

		protected YouTubeListRequest(IClientService service, string part, string resource) : base(service, part)
		{
			this.resource = resource;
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
			get { return resource; }
		}

		protected override void InitParameters()
		{
			base.InitParameters();
			AddQueryParameter("id", false);
		}
	}

	/// <summary>POST on a resource: creates the item given as the body.</summary>
	public abstract class YouTubeInsertRequest<TBody> : YouTubeRequest<TBody>
	{
		private readonly string resource;
		private readonly TBody body;

		protected YouTubeInsertRequest(IClientService service, TBody body, string part, string resource) : base(service, part)
		{
			this.body = body;
			this.resource = resource;
		}

		protected override object GetBody()
		{
			return body;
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
			get { return resource; }
		}
	}
}
