using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the host's scenes in a data folder of its own, frames stepped directly.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly string data = Directory.CreateTempSubdirectory().FullName;
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("STANDIN_DATA", data);
		Environment.SetEnvironmentVariable("STANDIN_SIGNED_OUT", null);
		CultureInfo.CurrentCulture = new CultureInfo("en-US");
		UnityEngine.Random.seed = 1;
		Console.SetOut(output);
	}

	public virtual void Dispose()
	{
		Console.SetOut(console);
		Directory.Delete(data, true);
	}

	/// <summary>Starts the game and waits out the logo.</summary>
	protected void Start()
	{
		Scenes.Load();
		Frames(7 * 60);
	}

	protected static void Frames(int count)
	{
		for (int i = 0; i < count; i++) Engine.Step(1f / 60);
	}

	/// <summary>A tap, and the frame after it that shows what the tap did.</summary>
	protected static void Tap(float x, float y)
	{
		Engine.Tap(x, y);
		Frames(2);
	}

	protected static void Back()
	{
		Engine.Press(KeyCode.Escape);
		Frames(2);
	}

	/// <summary>Puts the gap of the newest obstacle at x, at height y.</summary>
	protected static void PlaceGap(string obstacle, float x, float y)
	{
		GameObject.Find(obstacle).transform.position = new Vector3(x + 8.05f, y, 0);
	}

	/// <summary>Plays from the menu until the results box stops, with the given score.</summary>
	protected static void PlayFor(int score)
	{
		Tap(540, 1400);
		Frames(5);
		Find<PlayerControl>("Player").playerScore = score;
		PlaceGap("Obstacle0", 5, 0.3f);
		Frames(90 + 30);
	}

	protected static bool Drawn(string text) { return Engine.drawn.Any(line => line.Contains(text)); }

	/// <summary>What was printed since the last call.</summary>
	protected string Printed()
	{
		string text = output.ToString();
		output.GetStringBuilder().Clear();
		return text;
	}

	protected static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

	protected void SetPrefs(string lines) { File.WriteAllText(Path.Combine(data, "prefs.txt"), lines); }

	protected byte[] Cloud { get { return File.ReadAllBytes(Path.Combine(data, "cloud-slot0.bin")); } set { File.WriteAllBytes(Path.Combine(data, "cloud-slot0.bin"), value); } }
}
