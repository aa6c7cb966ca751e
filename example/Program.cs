using System;
using UnityEngine;

// Starts the game: builds the boot scene, then runs frames until the Intro screen shows or the frame limit passes.
public static class Program
{
	public static int Main(string[] args)
	{
		int frameLimit = args.Length > 0 ? int.Parse(args[0]) : 900;
		BootScene.Build();
		bool shown = UnityHost.RunUntil(() => BootScene.ScreenShows("Intro"), frameLimit);
		Console.WriteLine(shown ? "Program::Main - the Intro screen shows after " + Time.frameCount + " frames" : "Program::Main - the Intro screen did not show within " + frameLimit + " frames");
		return shown ? 0 : 1;
	}
}
