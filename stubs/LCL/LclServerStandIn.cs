// Stand-in for the LCL content server (an outside server that can't be had here), used by
// LCL_Helpers, LclAssetDownloader, AseXmlNode and the LCL design scripts. A loopback listener serves
// what it keeps: activity data XML at /LCLRequestHandler.ashx?ActivityDataID=, ?LCLID= or
// ?ContentSetName=, the answers to posted Request= templates, and media bytes at
// /LCLMediaRequestHandler.ashx?Format=AUDIO|VIDEO|SYMBOL&ID=. Point LCL_URL and LCL_MEDIA_URL (or
// LCL_Helpers.SetLclDataUrl and SetLclMediaUrl) at Url to use it.
using System;
using System.Collections.Generic;
using System.Net;

namespace PelteMex.Stubs
{
	public class LclServerStandIn : LoopbackHttpServer
	{
		private readonly object _lock = new object();
		private readonly Dictionary<string, string> _data = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, string> _templates = new Dictionary<string, string>();
		private readonly Dictionary<string, KeyValuePair<string, byte[]>> _media = new Dictionary<string, KeyValuePair<string, byte[]>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Keeps the XML served for one query key, such as "ActivityDataID=7" or "ContentSetName=Fruit".</summary>
		public void AddData(string query, string xml)
		{
			lock (_lock) _data[query] = xml;
		}

		/// <summary>Keeps the XML answered to a posted Request= template.</summary>
		public void AddTemplateAnswer(string template, string xml)
		{
			lock (_lock) _templates[template] = xml;
		}

		/// <summary>Keeps a medium: its format (AUDIO, VIDEO, SYMBOL), id, content type and bytes.</summary>
		public void AddMedia(string format, int id, string contentType, byte[] bytes)
		{
			lock (_lock) _media[format + ":" + id] = new KeyValuePair<string, byte[]>(contentType, bytes);
		}

		protected override void Answer(HttpListenerRequest request, HttpListenerResponse response)
		{
			string path = request.Url.AbsolutePath;
			var query = request.QueryString;
			lock (_lock)
			{
				if (path.EndsWith("/LCLMediaRequestHandler.ashx", StringComparison.OrdinalIgnoreCase))
				{
					KeyValuePair<string, byte[]> medium;
					if (_media.TryGetValue(query["Format"] + ":" + query["ID"], out medium))
						Write(response, 200, medium.Key, medium.Value);
					else
						Write(response, 404, "text/plain", "No such medium.");
					return;
				}
				if (!path.EndsWith("/LCLRequestHandler.ashx", StringComparison.OrdinalIgnoreCase))
				{
					Write(response, 404, "text/plain", "Not found.");
					return;
				}
				string xml = null;
				if (request.HttpMethod == "POST")
				{
					string body = ReadBody(request);
					string template = body.StartsWith("Request=") ? body.Substring("Request=".Length) : body;
					_templates.TryGetValue(template, out xml);
				}
				else
				{
					foreach (string key in new[] { "ActivityDataID", "LCLID" })
					{
						if (query[key] == null) continue;
						string name = key + "=" + query[key];
						if (query["ContentSetName"] != null && _data.ContainsKey(name + "&ContentSetName=" + query["ContentSetName"]))
							name += "&ContentSetName=" + query["ContentSetName"];
						_data.TryGetValue(name, out xml);
					}
					if (xml == null && query["ActivityDataID"] == null && query["LCLID"] == null && query["ContentSetName"] != null)
						_data.TryGetValue("ContentSetName=" + query["ContentSetName"], out xml);
				}
				if (xml == null)
					Write(response, 404, "text/plain", "No such content.");
				else
					Write(response, 200, "text/xml; charset=utf-8", xml);
			}
		}
	}
}
