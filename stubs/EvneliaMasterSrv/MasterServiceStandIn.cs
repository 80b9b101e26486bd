// Stand-in for the Evnelia master SOAP service (PelteMex.AtlasCore.EvneliaMasterSrv), an outside
// server that can't be had here. A loopback listener answers, in SOAP 1.1 document/literal form, the
// six operations PerfEventServerManager calls: InstitutionMemberLogin, StartActivity, CheckIn,
// UpdateActivityTime, LogOut and ProcessPerformanceEvents. It keeps its members, sessions, activity
// times and the performance events it was sent in memory. Point the AtlasCore setting
// AtlasCore_EvneliaMasterSrv_EvneliaMasterSrv at Url to use it.
using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.Xml;

namespace PelteMex.Stubs
{
	public class MasterServiceStandIn : LoopbackHttpServer
	{
		private const string Ns = "http://www.symbolshare.example/Services/SymbolService.asmx";

		private class Member { public string Password; public long InstitutionId; public long Id; }

		public class Activity
		{
			public long MemberId;
			public long FileId;
			public int TimeUpdates;
			public List<string> Events = new List<string>();
		}

		private readonly object _lock = new object();
		private readonly Dictionary<string, Member> _members = new Dictionary<string, Member>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, long> _sessions = new Dictionary<string, long>();
		private readonly Dictionary<long, Activity> _activities = new Dictionary<long, Activity>();
		private readonly Dictionary<string, int> _checkIns = new Dictionary<string, int>();
		private long _nextId = 1;

		/// <summary>The performance events sent outside a started activity.</summary>
		public readonly List<string> SessionEvents = new List<string>();

		/// <summary>Enrols a member who may log in; gives the member's id.</summary>
		public long AddMember(string username, string password, long institutionId)
		{
			lock (_lock)
			{
				long id = _nextId++;
				_members[username] = new Member { Password = password, InstitutionId = institutionId, Id = id };
				return id;
			}
		}

		public int SessionCount { get { lock (_lock) return _sessions.Count; } }

		public int CheckIns(string sessionId)
		{
			lock (_lock) { int n; return _checkIns.TryGetValue(sessionId ?? "", out n) ? n : 0; }
		}

		public Activity[] Activities
		{
			get { lock (_lock) return new List<Activity>(_activities.Values).ToArray(); }
		}

		protected override void Answer(HttpListenerRequest request, HttpListenerResponse response)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(ReadBody(request));
			XmlNamespaceManager nsm = new XmlNamespaceManager(doc.NameTable);
			nsm.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
			XmlElement call = doc.SelectSingleNode("/soap:Envelope/soap:Body/*", nsm) as XmlElement;
			if (call == null)
			{
				Fault(response, "No operation in the request.");
				return;
			}
			Func<string, string> arg = name => { XmlNode n = call[name, Ns]; return n == null ? null : n.InnerText; };
			Func<string, long> num = name => { long v; return long.TryParse(arg(name), out v) ? v : 0; };
			string op = call.LocalName;
			lock (_lock)
			{
				long memberId;
				string sessionId = arg("sessionId");
				bool inSession = sessionId != null && _sessions.TryGetValue(sessionId, out memberId);
				switch (op)
				{
					case "InstitutionMemberLogin":
						Member member;
						if (!_members.TryGetValue(arg("username") ?? "", out member) || member.Password != arg("password") ||
							member.InstitutionId != num("institutionId"))
						{
							Fault(response, "The username or password is not right.");
							return;
						}
						string newSession = Guid.NewGuid().ToString();
						_sessions[newSession] = member.Id;
						Reply(response, op, "<SessionID>" + newSession + "</SessionID><ID>" + member.Id + "</ID>");
						return;
					case "StartActivity":
						if (!inSession) break;
						long statId = _nextId++;
						_activities[statId] = new Activity { MemberId = num("institutionMemberId"), FileId = num("fileId") };
						Reply(response, op, "<InstitutionMemberPerformanceStatId>" + statId + "</InstitutionMemberPerformanceStatId>");
						return;
					case "CheckIn":
						if (!inSession) break;
						int count;
						_checkIns.TryGetValue(sessionId, out count);
						_checkIns[sessionId] = count + 1;
						Reply(response, op, "");
						return;
					case "UpdateActivityTime":
						Activity timed;
						if (!inSession || !_activities.TryGetValue(num("institutionMemberPerformanceStatId"), out timed)) break;
						timed.TimeUpdates++;
						Reply(response, op, "");
						return;
					case "LogOut":
						if (!inSession) break;
						_sessions.Remove(sessionId);
						Reply(response, op, "");
						return;
					case "ProcessPerformanceEvents":
						// Events sent outside a started activity (id 0) are kept under the session alone.
						Activity activity = null;
						if (!inSession || num("sessionDetailId") != 0 && !_activities.TryGetValue(num("sessionDetailId"), out activity))
						{
							Reply(response, op, "<ErrorDetails><ErrorCode>1</ErrorCode><ErrorDescription>No such session or activity.</ErrorDescription></ErrorDetails>");
							return;
						}
						(activity != null ? activity.Events : SessionEvents).Add(arg("events"));
						Reply(response, op, "<ErrorDetails><ErrorCode>0</ErrorCode><ErrorDescription /></ErrorDetails>");
						return;
					default:
						Fault(response, "The stand-in does not answer " + op + ".");
						return;
				}
			}
			Fault(response, "No such session.");
		}

		private static void Reply(HttpListenerResponse response, string op, string resultXml)
		{
			Write(response, 200, "text/xml; charset=utf-8",
				"<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
				"<" + op + "Response xmlns=\"" + Ns + "\"><" + op + "Result>" + resultXml + "</" + op + "Result></" + op + "Response>" +
				"</soap:Body></soap:Envelope>");
		}

		private static void Fault(HttpListenerResponse response, string message)
		{
			Write(response, 500, "text/xml; charset=utf-8",
				"<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
				"<soap:Fault><faultcode>soap:Client</faultcode><faultstring>" + SecurityElement.Escape(message) + "</faultstring></soap:Fault>" +
				"</soap:Body></soap:Envelope>");
		}
	}
}
