using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game started as player/ starts it: the same scene, on a temp copy of data/ and an empty prefs folder,
// driven with player/'s commands.
public sealed class GameSession : IDisposable
{
	public readonly string DataPath;

	public readonly string PrefsPath;

	readonly string m_Root;

	public GameSession() : this(null)
	{
	}

	// prefsFrom: start with the prefs of an earlier session (its next run).
	public GameSession(GameSession prefsFrom)
	{
		// Each session gets its own temp folder, so saves never touch the repository's data and no
		// test sees another's files. Host is static and holds one game, which is why the assembly
		// runs its tests one at a time.
		m_Root = Path.Combine(Path.GetTempPath(), "manifest-test-" + Guid.NewGuid().ToString("N"));
		DataPath = Path.Combine(m_Root, "data");
		PrefsPath = Path.Combine(m_Root, "prefs");
		CopyFolder(Path.Combine(RepositoryRoot(), "data"), DataPath);
		Directory.CreateDirectory(PrefsPath);
		if (prefsFrom != null)
		{
			// This copies the earlier session's prefs files into the empty folder before Host
			// starts reading them.
			CopyFolder(prefsFrom.PrefsPath, PrefsPath);
		}
		Host.EchoLog = false;
		Host.Start(DataPath, PrefsPath);
		GameScene.Build();
	}

	public List<string> Run(params string[] commands)
	{
		List<string> output = new List<string>();
		foreach (string command in commands)
		{
			// Every command writes into the same list, so the result holds the output of all of
			// them in order.
			HostCommands.Run(command, output);
		}
		return output;
	}

	// First run: pick English on the language page and confirm; the main menu then shows.
	public void PickEnglish()
	{
		Run("frames 30", "click English", "frames 1", "click Yes", "frames 2");
	}

	// From the main menu: New Game, Yes, and the frames it takes to load the first level.
	public void NewGame()
	{
		Run("click New game", "frames 1", "click Yes", "frames 10");
	}

	public Game Game
	{
		get { return Game.getInstance(); }
	}

	public PigKillaModePlayer Player
	{
		get { return (PigKillaModePlayer)Game.getMode(typeof(GameMode_PigKilla)).GetPlayer(); }
	}

	// The PlayerPrefs file as the game saved it.
	public string SavedPref(string key)
	{
		foreach (string line in File.ReadAllLines(Path.Combine(PrefsPath, "PlayerPrefs.txt")))
		{
			if (line.StartsWith(key + "="))
			{
				// This is the text after "key=", from the first matching line. It returns null
				// when no line has the key.
				return line.Substring(key.Length + 1);
			}
		}
		return null;
	}

	public List<string> Screen()
	{
		return Run("screen");
	}

	public IEnumerable<string> Errors()
	{
		// Error lines are the log lines that start with [Error] or [Exception].
		return Host.Log.Where(l => l.StartsWith("[Error]") || l.StartsWith("[Exception]"));
	}

	public string DataFile(string relative)
	{
		return Path.Combine(DataPath, relative);
	}

	public void Dispose()
	{
		try
		{
			// An IOException here leaves the temp folder behind rather than failing the test.
			Directory.Delete(m_Root, true);
		}
		catch (IOException)
		{
		}
	}

	static void CopyFolder(string source, string target)
	{
		Directory.CreateDirectory(target);
		foreach (string file in Directory.GetFiles(source))
		{
			File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
		}
		foreach (string folder in Directory.GetDirectories(source))
		{
			CopyFolder(folder, Path.Combine(target, Path.GetFileName(folder)));
		}
	}

	static string RepositoryRoot()
	{
		DirectoryInfo directory = new DirectoryInfo(AppContext.BaseDirectory);
		// This walks up from the build output to the folder that holds Manifest.slnx, the root
		// whose data/ is copied.
		while (!File.Exists(Path.Combine(directory.FullName, "Manifest.slnx")))
		{
			directory = directory.Parent;
		}
		return directory.FullName;
	}
}
