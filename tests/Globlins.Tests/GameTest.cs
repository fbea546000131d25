using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Each test plays a fresh game: its own GLOBLINS_DATA folder, the console captured, the player's commands.
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// Snapshot of every static field the game can reassign, taken once before any test has played;
	/// the constructor writes it back. Readonly and const fields are left out because they can't be
	/// set again.
	/// </summary>
	static readonly Dictionary<FieldInfo, object> initialStatics = StaticsOfTheGame();
	readonly string data = Path.Combine(Path.GetTempPath(), "globlins-test-" + Guid.NewGuid().ToString("N"));
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;

	protected GameTest()
	{
		// One game per process in Unity: the game's static state starts as it was before any game ran
		foreach (var field in initialStatics) field.Key.SetValue(null, field.Value);
		// A new folder per test, so one test's saved game never reaches the next.
		Environment.SetEnvironmentVariable("GLOBLINS_DATA", data);
		Console.SetOut(output);
		Engine.ClearScene(true);
		// A fixed seed deals the same boards and random picks in every run.
		UnityEngine.Random.seed = 1;
	}

	static Dictionary<FieldInfo, object> StaticsOfTheGame()
	{
		var statics = new Dictionary<FieldInfo, object>();
		foreach (Type type in typeof(sbMainController).Assembly.GetTypes())
		{
			// Open generic types have no static fields that can be read or set.
			if (type.ContainsGenericParameters) continue;
			// Runs the static initializers first, so the snapshot holds their values rather than
			// defaults.
			RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsInitOnly && !f.IsLiteral) statics[f] = f.GetValue(null);
		}
		return statics;
	}

	/// Everything printed so far: the game's log, alerts, URLs, and the commands' answers.
	protected string Log { get { return output.ToString(); } }

	protected string Run(params string[] commands)
	{
		var text = new StringBuilder();
		foreach (string command in commands) text.AppendLine(Host.Execute(command));
		// Echoes the answers to the captured console, so Log also holds them.
		Console.WriteLine(text);
		return text.ToString();
	}

	/// A player who has passed the age gate and seen the first movie: the start ends on the main menu.
	protected void StartReturningPlayer()
	{
		// An age of 30 passes the age gate, as StartTests shows.
		PlayerPrefs.SetInt("hasAgeBeenAsked", 1);
		PlayerPrefs.SetInt("userAge", 30);
		sbGameData.Instance.LoadData();
		// The first movie counts as seen, so the boot ends on the main menu and not in the intro
		// level.
		sbGameData.Instance.SetVideoAsSeen(0, false);
		Host.Boot();
		// StartTests expects 5 to 12 seconds of play time after this wait.
		Host.Wait(12);
	}

	public void Dispose()
	{
		Engine.ClearScene(true);
		Console.SetOut(console);
		// A folder that can't be deleted is left behind. The next test uses a new Guid, so it
		// never sees it.
		try { Directory.Delete(data, true); } catch (IOException) { }
	}
}
