// Stand-in for the YouTube Data API v3 client library's Data classes (not served by any registry
// here): the parts of the liveBroadcast and liveStream REST resources that are read or written,
// under their REST JSON names.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Google.Apis.YouTube.v3.Data
{
	/// <summary>
	/// Only kind, id, snippet and status are mapped. The library's LiveBroadcast also carries
	/// contentDetails, statistics and an etag, and this stub has no place for them.
	/// </summary>
	public class LiveBroadcast
	{
		[JsonProperty("kind")]
		public string Kind { get; set; }

		[JsonProperty("id")]
		public string Id { get; set; }

		[JsonProperty("snippet")]
		public LiveBroadcastSnippet Snippet { get; set; }

		[JsonProperty("status")]
		public LiveBroadcastStatus Status { get; set; }
	}

	public class LiveBroadcastSnippet
	{
		[JsonProperty("title")]
		public string Title { get; set; }

		[JsonProperty("description")]
		public string Description { get; set; }

		[JsonProperty("scheduledStartTime")]
		public DateTime? ScheduledStartTime { get; set; }

		[JsonProperty("scheduledEndTime")]
		public DateTime? ScheduledEndTime { get; set; }
	}

	public class LiveBroadcastStatus
	{
		[JsonProperty("lifeCycleStatus")]
		public string LifeCycleStatus { get; set; }

		[JsonProperty("privacyStatus")]
		public string PrivacyStatus { get; set; }
	}

	public class LiveBroadcastListResponse
	{
		[JsonProperty("items")]
		public IList<LiveBroadcast> Items { get; set; }
	}

	public class LiveStream
	{
		[JsonProperty("kind")]
		public string Kind { get; set; }

		[JsonProperty("id")]
		public string Id { get; set; }

		[JsonProperty("snippet")]
		public LiveStreamSnippet Snippet { get; set; }

		[JsonProperty("cdn")]
		public CdnSettings Cdn { get; set; }

		[JsonProperty("status")]
		public LiveStreamStatus Status { get; set; }
	}

	public class LiveStreamSnippet
	{
		[JsonProperty("title")]
		public string Title { get; set; }
	}

	public class CdnSettings
	{
		[JsonProperty("format")]
		public string Format { get; set; }

		[JsonProperty("ingestionType")]
		public string IngestionType { get; set; }

		[JsonProperty("ingestionInfo")]
		public IngestionInfo IngestionInfo { get; set; }
	}

	public class IngestionInfo
	{
		[JsonProperty("ingestionAddress")]
		public string IngestionAddress { get; set; }

		[JsonProperty("streamName")]
		public string StreamName { get; set; }
	}

	public class LiveStreamStatus
	{
		[JsonProperty("streamStatus")]
		public string StreamStatus { get; set; }
	}

	public class LiveStreamListResponse
	{
		[JsonProperty("items")]
		public IList<LiveStream> Items { get; set; }
	}
}
