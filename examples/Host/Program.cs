// The start: loads the Menu as Unity would, runs its first second (the menu slides in), then
// carries out one typed command a line from standard input until end of input, `quit` or
// Application.Quit.
using UnityEngine;

public static class Program
{
	public static int Main(string[] p_args)
	{
		Scenes.Start();
		Engine.Run(1f);

		string line;
		while (!Engine.QuitRequested && (line = System.Console.ReadLine()) != null)
		{
			if (!Commands.Execute(line))
				break;
		}
		return 0;
	}
}
