/*
 * The start: stands in for the Unity player on a phone. It builds the scenes, runs the frame loop
 * at 60 frames a second in real time and reads commands from standard input, one a frame:
 * tap X Y, tilt X, back, show, quit. End of input ends it too.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		if (args.Length == 2)
		{
			Screen.width = int.Parse(args[0]);
			Screen.height = int.Parse(args[1]);
		}
		Scenes.Load();
		BlockingCollection<string> commands = new BlockingCollection<string>();
		new Thread(() =>
		{
			for (string line; (line = Console.ReadLine()) != null;) commands.Add(line);
			commands.Add("quit");
		}) { IsBackground = true }.Start();
		Stopwatch clock = Stopwatch.StartNew();
		for (long frame = 1; !Engine.quit; frame++)
		{
			if (commands.TryTake(out string command) && !Apply(command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)))
				break;
			Engine.Step(1f / 60);
			int wait = (int)(frame * 1000 / 60 - clock.ElapsedMilliseconds);
			if (wait > 0) Thread.Sleep(wait);
		}
	}

	/// <summary>Acts on one command; false for quit.</summary>
	static bool Apply(string[] words)
	{
		Func<int, float> number = i => float.Parse(words[i], CultureInfo.InvariantCulture);
		switch (words.FirstOrDefault())
		{
			case "quit": return false;
			case "tap": Engine.Tap(number(1), number(2)); break;
			case "tilt": Input.acceleration = new Vector3(number(1), 0, 0); break;
			case "back": Engine.Press(KeyCode.Escape); break;
			case "show":
				foreach (string line in Engine.drawn) Engine.Print(line);
				foreach (GameObject go in Engine.Scene.Where(go => go.renderer != null && go.renderer.enabled))
					Engine.Print("object " + go.name + " " + go.transform.position + " " + go.renderer.material);
				break;
			case null: break;
			default: Engine.Print("unknown command: " + string.Join(" ", words)); break;
		}
		return true;
	}
}
