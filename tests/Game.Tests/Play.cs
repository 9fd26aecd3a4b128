using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a data folder of its own (so saved progress starts empty), the engine's
/// output captured in Log, and the start's typed commands. A test fails if the game logged an error.
/// </summary>
public abstract class Play : IDisposable
{
	protected readonly StringBuilder Log = new StringBuilder();
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	protected Play()
	{
		Directory.CreateDirectory(DataPath);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
		Engine.Output = p_line => Log.AppendLine(p_line);
	}

	/// <summary>The start's commands, one a line, as typed.</summary>
	protected void Type(params string[] p_lines)
	{
		foreach (string line in p_lines)
			Commands.Execute(line);
	}

	/// <summary>The log since the mark, and a new mark.</summary>
	protected string Since(ref int p_mark)
	{
		string text = Log.ToString(p_mark, Log.Length - p_mark);
		p_mark = Log.Length;
		return text;
	}

	public virtual void Dispose()
	{
		Engine.Output = Console.WriteLine;
		Assert.DoesNotContain("[error]", Log.ToString());
	}
}
