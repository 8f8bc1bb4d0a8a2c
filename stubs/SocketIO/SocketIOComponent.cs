// Stand-in for SocketIOComponent and SocketIOEvent of the "SocketIO for Unity" asset. It talks to a real
// socket.io server with the SocketIOClient package; what arrives on the client's threads is queued and
// dispatched to the On handlers in Update, on the main thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace SocketIO
{
	public class SocketIOEvent
	{
		public string name;
		public JSONObject data;

		public SocketIOEvent(string name, JSONObject data) { this.name = name; this.data = data; }

		public override string ToString() { return "SocketIOEvent " + name + " " + data; }
	}

	public class SocketIOComponent : MonoBehaviour
	{
		public string url;

		// Runtime state, not serialized: Instantiate gives the copy its own (as Unity would).
		[NonSerialized] SocketIOClient.SocketIO socket;
		[NonSerialized] bool connected; // guarded by outbox
		[NonSerialized] Task sending = Task.CompletedTask; // chains the emits so they leave in call order; guarded by outbox
		[NonSerialized] readonly Queue<KeyValuePair<string, JSONObject>> outbox = new Queue<KeyValuePair<string, JSONObject>>();
		[NonSerialized] readonly ConcurrentQueue<SocketIOEvent> inbox = new ConcurrentQueue<SocketIOEvent>();
		[NonSerialized] readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();

		public bool IsConnected { get { lock (outbox) return connected; } }

		public virtual void Start()
		{
			var s = socket = new SocketIOClient.SocketIO(url, new SocketIOClient.SocketIOOptions
			{
				Reconnection = true,
				Transport = SocketIOClient.Transport.TransportProtocol.WebSocket,
			});
			s.OnAny((ev, response) => Receive(ev, response.Count > 0 ? new JSONObject(response.GetValue(0).GetRawText()) : null));
			s.OnConnected += (_, __) =>
			{
				Receive("open", null);
				Receive("connect", null);
				lock (outbox)
				{
					connected = true;
					while (outbox.Count > 0) Send(outbox.Dequeue());
				}
			};
			s.OnDisconnected += (_, reason) =>
			{
				lock (outbox) connected = false;
				Receive("close", Message(reason));
			};
			s.OnError += (_, error) => Receive("error", Message(error));
			s.OnReconnectError += (_, e) => Receive("error", Message(e.Message));
			// Off the main thread, so the client's awaits don't resume through the engine's frame context.
			Task.Run(() => s.ConnectAsync()).ContinueWith(t => Receive("error", Message(t.Exception.GetBaseException().Message)),
				TaskContinuationOptions.OnlyOnFaulted);
		}

		public virtual void Update()
		{
			SocketIOEvent e;
			while (inbox.TryDequeue(out e))
			{
				Action<SocketIOEvent>[] list;
				lock (handlers)
				{
					List<Action<SocketIOEvent>> found;
					if (!handlers.TryGetValue(e.name, out found)) continue;
					list = found.ToArray();
				}
				foreach (var handler in list)
				{
					try { handler(e); }
					catch (Exception ex) { Debug.LogError(ex); }
				}
			}
		}

		public void On(string ev, Action<SocketIOEvent> callback)
		{
			lock (handlers)
			{
				List<Action<SocketIOEvent>> list;
				if (!handlers.TryGetValue(ev, out list)) handlers[ev] = list = new List<Action<SocketIOEvent>>();
				list.Add(callback);
			}
		}

		public void Off(string ev, Action<SocketIOEvent> callback)
		{
			lock (handlers)
			{
				List<Action<SocketIOEvent>> list;
				if (handlers.TryGetValue(ev, out list)) list.Remove(callback);
			}
		}

		public void Emit(string ev) { Emit(ev, null); }

		/// <summary>Sends data as the event's one argument (a JSON object); queued until connected.</summary>
		public void Emit(string ev, JSONObject data)
		{
			var item = new KeyValuePair<string, JSONObject>(ev, data);
			lock (outbox)
			{
				if (connected) Send(item);
				else outbox.Enqueue(item);
			}
		}

		public void Close()
		{
			var s = socket;
			socket = null;
			lock (outbox) connected = false;
			if (s == null) return;
			s.Options.Reconnection = false; // a reconnect after Dispose would crash the process
			Task.Run(() => s.DisconnectAsync()).ContinueWith(_ => s.Dispose());
		}

		void OnDestroy() { Close(); }

		// Called with the outbox lock held.
		void Send(KeyValuePair<string, JSONObject> item)
		{
			var s = socket;
			if (s == null) return;
			object[] args = new object[0];
			if (item.Value != null)
				using (var doc = JsonDocument.Parse(item.Value.ToString())) args = new object[] { doc.RootElement.Clone() };
			sending = sending.ContinueWith(_ => s.EmitAsync(item.Key, args)).Unwrap().ContinueWith(t =>
			{
				if (t.IsFaulted) Debug.LogWarning("socket emit " + item.Key + " failed: " + t.Exception.GetBaseException().Message);
			});
		}

		void Receive(string ev, JSONObject data) { inbox.Enqueue(new SocketIOEvent(ev, data ?? new JSONObject("{}"))); }

		static JSONObject Message(string text)
		{
			return new JSONObject(new Dictionary<string, string> { { "message", text } });
		}
	}
}
