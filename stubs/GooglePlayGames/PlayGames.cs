/*
 * Stand-in for the Play Games service: sign-in (refused when STANDIN_SIGNED_OUT=1), a leaderboard
 * and a cloud save kept as files in STANDIN_DATA, and real-time rooms between two devices over TCP
 * (RealTime.cs). Not the service itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public interface OnStateLoadedListener
	{
		void OnStateLoaded(bool success, int slot, byte[] data);
		void OnStateSaved(bool success, int slot);
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
		public RealTimeMultiplayerClient RealTime { get; } = new RealTimeMultiplayerClient();
		bool authenticated;

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser { get { return this; } }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = Environment.GetEnvironmentVariable("STANDIN_SIGNED_OUT") != "1";
			callback(authenticated);
		}

		static string Board { get { return Path.Combine(Engine.DataFolder, "leaderboard.txt"); } }

		static Dictionary<string, long> Scores()
		{
			return File.Exists(Board)
				? File.ReadAllLines(Board).Select(l => l.Split('=')).ToDictionary(p => p[0], p => long.Parse(p[1]))
				: new Dictionary<string, long>();
		}

		/// <summary>Keeps the best score reported for each leaderboard id.</summary>
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (authenticated)
			{
				Dictionary<string, long> scores = Scores();
				if (!scores.TryGetValue(board, out long best) || score > best) scores[board] = score;
				File.WriteAllLines(Board, scores.Select(p => p.Key + "=" + p.Value));
			}
			callback(authenticated);
		}

		public void ShowLeaderboardUI()
		{
			foreach (KeyValuePair<string, long> p in Scores()) Engine.Print("leaderboard: " + p.Key + " best " + p.Value);
		}

		static string Slot(int slot) { return Path.Combine(Engine.DataFolder, "cloud-slot" + slot + ".bin"); }

		/// <summary>A slot never written loads as null.</summary>
		public void LoadState(int slot, OnStateLoadedListener listener)
		{
			listener.OnStateLoaded(authenticated, slot, authenticated && File.Exists(Slot(slot)) ? File.ReadAllBytes(Slot(slot)) : null);
		}

		public void UpdateState(int slot, byte[] data, OnStateLoadedListener listener)
		{
			if (authenticated) File.WriteAllBytes(Slot(slot), data);
			listener.OnStateSaved(authenticated, slot);
		}
	}
}
