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
}
