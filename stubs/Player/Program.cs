// Stand-in for the Unity player's start (the host program, not on this machine): boots the game, then reads
// commands from standard input (or the file given as argument), one a line, and prints what each did.
using System;
using System.IO;

static class Program
{
	static int Main(string[] args)
	{
		TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
		Host.Boot();
		string line;
		while (!Host.quit && (line = input.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			string result = Host.Execute(line);
			if (result.Length > 0) Console.WriteLine(result.TrimEnd());
		}
		Console.WriteLine("player ended");
		return 0;
	}
}
