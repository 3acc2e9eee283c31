/*
 * Stand-in for Play Games real-time rooms: two devices meet over TCP at STANDIN_ROOM
 * (host:port, default localhost:47000). The one that waits is participant p_1, the one that joins
 * p_2. Each message is a length, a reliable flag and the bytes. Every listener callback is posted
 * to the frame loop. Not the service itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public interface RealTimeMultiplayerListener
	{
		void OnRoomSetupProgress(float percent);
		void OnRoomConnected(bool success);
		void OnLeftRoom();
		void OnPeersConnected(string[] participantIds);
		void OnPeersDisconnected(string[] participantIds);
		void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
	}

	public class Participant
	{
		public string ParticipantId { get; private set; }
		public Participant(string id) { ParticipantId = id; }
	}

	public class RealTimeMultiplayerClient
	{
		RealTimeMultiplayerListener listener;
		TcpListener waiting;
		TcpClient peer;
		string self, other;

		static string Host(out int port)
		{
			string room = Environment.GetEnvironmentVariable("STANDIN_ROOM");
			string[] parts = (string.IsNullOrEmpty(room) ? "localhost:47000" : room).Split(':');
			port = int.Parse(parts[1]);
			return parts[0];
		}

		/// <summary>Waits at STANDIN_ROOM for the invitee.</summary>
		public void CreateWithInvitationScreen(int minOpponents, int maxOpponents, int variant, RealTimeMultiplayerListener l)
		{
			listener = l;
			Wait();
		}

		/// <summary>Joins a waiting inviter; with none, the room fails.</summary>
		public void AcceptFromInbox(RealTimeMultiplayerListener l)
		{
			listener = l;
			if (!Join()) Engine.Post(() => l.OnRoomConnected(false));
		}

		/// <summary>Joins a device that waits, else waits for one.</summary>
		public void CreateQuickGame(int minOpponents, int maxOpponents, int variant, RealTimeMultiplayerListener l)
		{
			listener = l;
			if (!Join()) Wait();
		}

		void Wait()
		{
			string host = Host(out int port);
			RealTimeMultiplayerListener l = listener;
			try
			{
				waiting = new TcpListener(Dns.GetHostAddresses(host)[0], port);
				waiting.Start();
			}
			catch (SocketException)
			{
				Engine.Post(() => l.OnRoomConnected(false));
				return;
			}
			Engine.Post(() => l.OnRoomSetupProgress(20));
			TcpListener server = waiting;
			server.AcceptTcpClientAsync().ContinueWith(t =>
			{
				server.Stop();
				if (t.IsFaulted || listener != l) return;
				Connected(t.Result, "p_1", "p_2");
			});
		}

		bool Join()
		{
			string host = Host(out int port);
			TcpClient client = new TcpClient();
			try { client.Connect(host, port); }
			catch (SocketException) { client.Dispose(); return false; }
			Connected(client, "p_2", "p_1");
			return true;
		}

		void Connected(TcpClient client, string me, string them)
		{
			RealTimeMultiplayerListener l = listener;
			peer = client;
			self = me;
			other = them;
			Engine.Post(() => { l.OnRoomSetupProgress(100); l.OnRoomConnected(true); });
			Task.Run(() => Receive(client, l, them));
		}

		void Receive(TcpClient client, RealTimeMultiplayerListener l, string sender)
		{
			try
			{
				BinaryReader reader = new BinaryReader(client.GetStream());
				while (true)
				{
					int length = reader.ReadInt32();
					bool reliable = reader.ReadBoolean();
					byte[] data = reader.ReadBytes(length);
					Engine.Post(() => l.OnRealTimeMessageReceived(reliable, sender, data));
				}
			}
			catch (Exception)
			{
				if (peer == client) Engine.Post(() => l.OnPeersDisconnected(new[] { sender }));
			}
		}

		public Participant GetSelf() { return new Participant(self); }

		/// <summary>Both participants, sorted by id, the same list on both devices.</summary>
		public List<Participant> GetConnectedParticipants()
		{
			List<Participant> all = new List<Participant> { new Participant(self), new Participant(other) };
			all.Sort((a, b) => string.CompareOrdinal(a.ParticipantId, b.ParticipantId));
			return all;
		}

		public void SendMessageToAll(bool reliable, byte[] data)
		{
			if (peer == null) return;
			try
			{
				lock (peer)
				{
					BinaryWriter writer = new BinaryWriter(peer.GetStream());
					writer.Write(data.Length);
					writer.Write(reliable);
					writer.Write(data);
					writer.Flush();
				}
			}
			catch (Exception) { }
		}

		public void SendMessage(bool reliable, string participantId, byte[] data)
		{
			if (participantId == other) SendMessageToAll(reliable, data);
		}

		/// <summary>Closes the room: OnLeftRoom here, OnPeersDisconnected on the other device.</summary>
		public void LeaveRoom()
		{
			RealTimeMultiplayerListener l = listener;
			listener = null;
			if (waiting != null) waiting.Stop();
			if (peer != null) peer.Close();
			waiting = null;
			peer = null;
			if (l != null) Engine.Post(() => l.OnLeftRoom());
		}
	}
}
