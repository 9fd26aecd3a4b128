// The start: loads the Menu as Unity would, runs a frame, then carries out one typed command a
// line from standard input until end of input, `quit` or Application.Quit.
using UnityEngine;

public static class Program
{
	public static int Main(string[] p_args)
	{
		Scenes.Start();
		Engine.Frame();

		string line;
		while (!Engine.QuitRequested && (line = System.Console.ReadLine()) != null)
		{
			if (!Commands.Execute(line))
				break;
		}
		return 0;
	}
}
