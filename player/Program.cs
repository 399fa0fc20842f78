using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// dotnet run --project player -- [--data DIR] [--prefs DIR]
// Builds the scene and runs the game on the commands read from standard input, one a line.
public static class Program
{
	public static int Main(string[] args)
	{
		string dataPath = null;
		string prefsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ManifestPigKilla");
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--data")
			{
				dataPath = Path.GetFullPath(args[i + 1]);
			}
			else if (args[i] == "--prefs")
			{
				prefsPath = Path.GetFullPath(args[i + 1]);
			}
		}
		if (dataPath == null)
		{
			dataPath = RepositoryData();
		}
		Directory.CreateDirectory(prefsPath);
		Host.Start(dataPath, prefsPath);
		GameScene.Build();
		string line;
		List<string> output = new List<string>();
		while ((line = Console.ReadLine()) != null)
		{
			output.Clear();
			bool goOn;
			try
			{
				goOn = HostCommands.Run(line, output);
			}
			catch (Exception e)
			{
				output.Add("[Host] " + line + ": " + (e.InnerException ?? e).Message);
				goOn = true;
			}
			foreach (string text in output)
			{
				Console.WriteLine(text);
			}
			if (!goOn)
			{
				break;
			}
		}
		return 0;
	}

	// The repository's data/ folder, found upwards from the program.
	static string RepositoryData()
	{
		DirectoryInfo directory = new DirectoryInfo(AppContext.BaseDirectory);
		while (directory != null && !Directory.Exists(Path.Combine(directory.FullName, "data", "GameData")))
		{
			directory = directory.Parent;
		}
		return directory == null ? Path.GetFullPath("data") : Path.Combine(directory.FullName, "data");
	}
}
