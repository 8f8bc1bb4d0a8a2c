// Stand-in for the Firebase Unity SDK (app and cloud messaging), a push-messaging service. The token is
// made here, and the data messages addressed to it are polled from the server stand-in's push queue.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Firebase
{
	public enum DependencyStatus { Available, UnavailableDisabled, UnavailableMissing, UnavailableOther }

	public sealed class AppOptions
	{
		public string AppId { get { return "1:000000000000:android:stand-in"; } }
	}

	public sealed class FirebaseApp
	{
		public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();
		public AppOptions Options { get; } = new AppOptions();

		public static Task<DependencyStatus> CheckAndFixDependenciesAsync() { return Task.Run(() => DependencyStatus.Available); }
	}
}

namespace Firebase.Messaging
{
	public sealed class FirebaseMessage
	{
		public IDictionary<string, string> Data { get; internal set; }
		public byte[] RawData { get; internal set; }
	}

	public sealed class TokenReceivedEventArgs : EventArgs
	{
		public string Token { get; internal set; }
	}

	public sealed class MessageReceivedEventArgs : EventArgs
	{
		public FirebaseMessage Message { get; internal set; }
	}

	public static class FirebaseMessaging
	{
		static readonly object gate = new object();
		static string token;
		static bool polling;
		static EventHandler<TokenReceivedEventArgs> tokenReceived;
		static EventHandler<MessageReceivedEventArgs> messageReceived;

		/// <summary>Each handler attached gets this process's token once, on the main thread.</summary>
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived
		{
			add
			{
				string t;
				lock (gate)
				{
					tokenReceived += value;
					t = token = token ?? Guid.NewGuid().ToString("N");
					StartPolling();
				}
				Engine.Post(() => value(null, new TokenReceivedEventArgs { Token = t }));
			}
			remove { lock (gate) tokenReceived -= value; }
		}

		public static event EventHandler<MessageReceivedEventArgs> MessageReceived
		{
			add { lock (gate) { messageReceived += value; StartPolling(); } }
			remove { lock (gate) messageReceived -= value; }
		}

		static void StartPolling()
		{
			if (polling || token == null || messageReceived == null) return;
			polling = true;
			Task.Run(Poll);
		}

		// GET {server}/push/{token} answers the queued data messages (a JSON array of objects) and forgets them.
		static async Task Poll()
		{
			using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
				while (true)
				{
					await Task.Delay(300);
					if (messageReceived == null) continue; // nobody listens: leave the messages queued
					try
					{
						var json = await http.GetStringAsync(Engine.ServerUrl + "/push/" + Uri.EscapeDataString(token));
						foreach (var m in JArray.Parse(json).OfType<JObject>())
						{
							var message = new FirebaseMessage
							{
								Data = m.Properties().ToDictionary(p => p.Name,
									p => p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None)),
								RawData = Encoding.UTF8.GetBytes(m.ToString(Formatting.None)),
							};
							Engine.Post(() =>
							{
								var handlers = messageReceived;
								if (handlers != null) handlers(null, new MessageReceivedEventArgs { Message = message });
							});
						}
					}
					catch (Exception) { } // network errors: try again at the next poll
				}
		}
	}
}
