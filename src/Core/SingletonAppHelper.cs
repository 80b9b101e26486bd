/*
 * Allows one running copy per identifier within the logon session by using a named mutex, and lets
 * later copies pass their command line to the first copy over a named pipe. The constructor tries
 * to take the mutex. CheckForOtherInstances then either starts an asynchronous pipe server (first
 * copy) or connects as a client and sends two messages: the message type name, then the full
 * command line. The first copy's callback reads both messages, splits the command line, and routes
 * it through HandleCommandLine to AppVerbHandler, then waits for the next client. The mutex is
 * held until Dispose, so the object must live as long as the program.
 */
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using PelteMex.Native;

namespace PelteMex.Core
{
	// this class can make sure that an application is only running one instance at a time (VERY IMPORTANT to be inside a using clause so new instances can be properly created)
	// also, it allows subsequent instances to send verb info to the principal instance [arg1 is operationName, args 2+ are put into a string[] and passed in as well]
	public class SingletonAppHelper : IDisposable
	{
		/// <summary>
		/// Forwarded command lines are read but dropped while this is null. It runs on the pipe
		/// callback's thread, not on the thread that created this object.
		/// </summary>
		public AppVerbHandler AppVerbHandler;

		public SingletonAppHelper(string appIdentifier)
		{
			_appIdentifier = appIdentifier;
			// Asks for initial ownership. _gotMutex is true only if this call created the mutex,
			// so a second copy in the same session gets false. The Local prefix scopes the name to
			// the logon session.
			_appMutex = new Mutex(true, "Local\\" + appIdentifier, out _gotMutex);
		}

		~SingletonAppHelper()
		{
			// Dispose(false) releases nothing, so the mutex and pipe are freed only through
			// Dispose().
			Dispose(false);
		}

		public bool CheckForOtherInstances()
		{
			if (_gotMutex)
				OnFirstInstance();
			else
				OnSubsequentInstance();

			// True means another copy already owns the mutex and this command line has been handed
			// to it.
			return !_gotMutex;
		}

		protected virtual void OnFirstInstance()
		{
			StartListening();
		}

		protected virtual void OnSubsequentInstance()
		{
			using (NamedPipeClientStream clientPipe = new NamedPipeClientStream(".", MakePipeName(), PipeDirection.Out))
			{
				// Waits up to one second for the first copy's server. A timeout throws out of this
				// method.
				clientPipe.Connect(1000);

				if (clientPipe.IsConnected)
				{
					// Order matters: the server reads the type first and the command line second.
					WriteMessage(clientPipe, AppMessageType.ForwardCommandLine.ToString());
					WriteMessage(clientPipe, Environment.CommandLine);
				}
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_serverPipe != null)
				{
					_serverPipe.Close();
					_serverPipe.Dispose();
					_serverPipe = null;
				}

				if (_gotMutex)
				{
					// Only the owner may release the mutex. A copy that never got ownership just
					// closes its handle.
					_appMutex.ReleaseMutex();
				}
				_appMutex.Close();
				_appMutex = null;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#region Helper methods

		private string MakePipeName()
		{
			// A fixed suffix is appended to the identifier, so client and server in separate
			// processes arrive at the same pipe name.
			return _appIdentifier + "_da752094-d1f5-43dd-b5f6-5b83ba0b0fd9";
		}

		private void StartListening()
		{
			if (_serverPipe != null)
				_serverPipe.Dispose();
			string pipeName = MakePipeName();
			try
			{
				// The server allows one instance, inbound only. Message mode lets ReadMessage use
				// IsMessageComplete to find where each message ends.
				_serverPipe = new NamedPipeServerStream(pipeName, PipeDirection.In, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous);
			}
			catch (PlatformNotSupportedException)
			{
				// Mono has no message-mode pipes (nor named mutexes shared between processes), so
				// no later copy can reach this one there; the program runs without listening.
				return;
			}
			_serverPipe.BeginWaitForConnection(ConnectionWaitCallback, null);
		}

		private void ConnectionWaitCallback(IAsyncResult result)
		{
			string sMessageType, message;
			try
			{
				// Dispose sets _serverPipe to null. A callback that runs after that stops here
				// instead of re-arming.
				if (_serverPipe == null)
					return;
				_serverPipe.EndWaitForConnection(result);
				sMessageType = ReadMessage(_serverPipe);
				message = ReadMessage(_serverPipe);
				_serverPipe.Disconnect();
			}
			catch (Exception)
			{
				// Any failure while connecting or reading ends listening, because
				// BeginWaitForConnection is not called again.
				return;
			}
			try
			{
				if (!string.IsNullOrEmpty(sMessageType) && !string.IsNullOrEmpty(message))
				{
					// The parse is case-insensitive. An unknown type name throws, is caught below,
					// and that message is dropped.
					AppMessageType msgType = (AppMessageType)Enum.Parse(typeof(AppMessageType), sMessageType, true);
					if (msgType == AppMessageType.ForwardCommandLine && AppVerbHandler != null)
					{
						string[] args = Common.CommandLineToArgs(message);
						HandleCommandLine(args, AppVerbHandler, false);
					}
				}
			}
			catch (Exception)
			{
			}
			// Re-arms for the next client. Each connection carries one message pair.
			_serverPipe.BeginWaitForConnection(ConnectionWaitCallback, null);
		}

		private static void WriteMessage(PipeStream pipestream, string message)
		{
			if (string.IsNullOrEmpty(message))
				return;

			// GetBytes writes no byte order mark, and the second flag makes invalid characters
			// throw.
			var encoding = new UTF8Encoding(true, true);
			Byte[] messageBytes = encoding.GetBytes(message);
			pipestream.Write(messageBytes, 0, messageBytes.Length);
		}

		private static string ReadMessage(PipeStream pipestream)
		{
			// Reads in 10-byte chunks. The decoder holds a UTF-8 sequence that is split across
			// reads and emits the character once it is complete; for example, a 3-byte character
			// whose first two bytes end one chunk yields nothing until the next chunk.
			var decoder = Encoding.UTF8.GetDecoder();
			byte[] bytes = new byte[10];
			char[] chars = new char[10];
			int numBytes, numChars;
			string result = "";
			do
			{
				if (pipestream == null)
					break;
				numBytes = pipestream.Read(bytes, 0, bytes.Length);
				numChars = decoder.GetChars(bytes, 0, numBytes, chars, 0);

				result += new string(chars, 0, numChars);
			}
			while (!pipestream.IsMessageComplete);
			decoder.Reset();
			return result;
		}

		protected static bool ProcessTokenToSid(IntPtr token, out IntPtr SID)
		{
			NativeMethods.TOKEN_USER tokUser;
			IntPtr tu = IntPtr.Zero;
			SID = IntPtr.Zero;
			try
			{
				uint cb = 0;
				// The first call passes no buffer and only reports the required size in cb.
				NativeMethods.GetTokenInformation(token, NativeMethods.TOKEN_INFORMATION_CLASS.TokenUser,
												  IntPtr.Zero, 0, ref cb);
				if (cb == 0)
					return false;
				tu = Marshal.AllocHGlobal(Convert.ToInt32(cb));
				bool ok = NativeMethods.GetTokenInformation(token, NativeMethods.TOKEN_INFORMATION_CLASS.TokenUser,
															tu, cb, ref cb);
				if (ok)
				{
					tokUser =
						(NativeMethods.TOKEN_USER)Marshal.PtrToStructure(tu,
																		 typeof (NativeMethods.TOKEN_USER));
					// Copy the SID out of the token buffer, which is freed below; the caller frees the copy.
					int sidLen = 8 + 4 * Marshal.ReadByte(tokUser.User.Sid, 1);
					// A SID has a revision byte, a sub-authority count at offset 1, six authority
					// bytes, and four bytes per sub-authority, so a count of 5 gives 8 + 20 = 28
					// bytes.
					byte[] sidBytes = new byte[sidLen];
					Marshal.Copy(tokUser.User.Sid, sidBytes, 0, sidLen);
					SID = Marshal.AllocHGlobal(sidLen);
					Marshal.Copy(sidBytes, 0, SID, sidLen);
				}
				return ok;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("ProcessTokenToSid exception: " + ex.Message);
				return false;
			}
			finally
			{
				Marshal.FreeHGlobal(tu);
			}
		}

		protected static bool DumpUserInfo(IntPtr pToken, out IntPtr SID)
		{
			uint dwAccess = NativeMethods.TOKEN_QUERY;
			IntPtr hToken = IntPtr.Zero;
			bool ok = false;
			SID = IntPtr.Zero;
			try
			{
				// pToken is used as a process handle and opened for query. The token handle is
				// closed once the SID has been copied out.
				if (NativeMethods.OpenProcessToken(pToken, dwAccess, ref hToken))
				{
					ok = ProcessTokenToSid(hToken, out SID);
					NativeMethods.CloseHandle(hToken);
				}
				return ok;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("DumpUserInfo exception: " + ex);
				return false;
			}
		}

		protected static string GetProcessSID(Process process)
		{
			IntPtr SID = IntPtr.Zero;
			string sidStringBuff = string.Empty;
			try
			{
				// On success, the SID buffer allocated by ProcessTokenToSid is freed here after it
				// is converted to string form. On any failure the result is an empty string.
				if (DumpUserInfo(process.Handle, out SID))
				{
					NativeMethods.ConvertSidToStringSid(SID, ref sidStringBuff);
					Marshal.FreeHGlobal(SID);
				}
				return sidStringBuff;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("GetProcessSID exception: " + ex);
				return string.Empty;
			}
		}

		#endregion
		public static void HandleCommandLine(string[] args, AppVerbHandler handler, bool isStartup)
		{
			AppVerb verb = AppVerb.Open;
			string[] remainder = null;
			if (args.Length <= 1)
			{
				verb = AppVerb.Open;
			}
			else
			{
				if (args.Length == 2)
				{
					if (args[1].StartsWith("bmo://"))
					{
						verb = AppVerb.Online;
						remainder = new string[1] { args[1] };
					}
					else
					{
						verb = AppVerb.Open;
						remainder = new string[1] { args[1] };
					}
				}
				else
				{
					try
					{
						if (args[1].Equals("player", StringComparison.OrdinalIgnoreCase))
							verb = AppVerb.Play;
						else
							verb = (AppVerb)Enum.Parse(typeof(AppVerb), args[1], true);

						remainder = new string[args.Length - 2];
						for (int i = 0; i < remainder.Length; i++)
						{
							remainder[i] = args[i + 2];
						}
					}
					catch (Exception)
					{
						verb = AppVerb.Error;
					}
				}
			}

			handler(verb, remainder, isStartup);
		}

		#region Private Data Members

		private string _appIdentifier;

		private Mutex _appMutex;

		private bool _gotMutex;

		private NamedPipeServerStream _serverPipe;

		#endregion
	}
}
