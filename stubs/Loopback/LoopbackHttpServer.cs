// Base of the loopback stand-ins for outside web servers (the Evnelia master SOAP service and the
// LCL content server): an HTTP listener on 127.0.0.1 at a free port, answering each request on a
// thread of its own through Answer. Only this machine's loopback address is ever listened on.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PelteMex.Stubs
{
	public abstract class LoopbackHttpServer : IDisposable
	{
		private readonly HttpListener _listener = new HttpListener();
		private readonly Thread _thread;

		protected LoopbackHttpServer()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Url = "http://127.0.0.1:" + port;
			_listener.Prefixes.Add(Url + "/");
			_listener.Start();
			_thread = new Thread(Serve) { IsBackground = true, Name = GetType().Name };
			_thread.Start();
		}

		/// <summary>The server's address, "http://127.0.0.1:port", with no trailing slash.</summary>
		public string Url { get; private set; }

		/// <summary>Answers one request: fills in the response's status, type and body.</summary>
		protected abstract void Answer(HttpListenerRequest request, HttpListenerResponse response);

		protected static void Write(HttpListenerResponse response, int status, string contentType, byte[] body)
		{
			response.StatusCode = status;
			response.ContentType = contentType;
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
		}

		protected static void Write(HttpListenerResponse response, int status, string contentType, string body)
		{
			Write(response, status, contentType, Encoding.UTF8.GetBytes(body));
		}

		protected static string ReadBody(HttpListenerRequest request)
		{
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				return reader.ReadToEnd();
		}

		private void Serve()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try { context = _listener.GetContext(); }
				catch (HttpListenerException) { return; }
				catch (ObjectDisposedException) { return; }
				catch (InvalidOperationException) { return; }
				try { Answer(context.Request, context.Response); }
				catch (Exception e) { try { Write(context.Response, 500, "text/plain", e.Message); } catch (Exception) { } }
				finally { try { context.Response.Close(); } catch (Exception) { } }
			}
		}

		public void Dispose()
		{
			if (_listener.IsListening)
				_listener.Stop();
			_listener.Close();
		}
	}
}
