// The console start of the game: builds scene "Start" and reads the commands show, click NAME, hold NAME, wait SECONDS, quit.
using System;
using System.Globalization;

public static class Program
{
	public static void Main(string[] args)
	{
		GameHost.Start();
		System.Console.WriteLine("commands: show | click NAME | hold NAME | wait SECONDS | quit");
		string line;
		while ((line = System.Console.ReadLine()) != null) {
			line = line.Trim();
			if (line == "quit")
				break;
			if (line == "show")
				System.Console.Write(GameHost.Show());
			else if (line.StartsWith("click "))
				System.Console.WriteLine(GameHost.Click(line.Substring(6).Trim()) ? "clicked" : "no such object");
			else if (line.StartsWith("hold "))
				System.Console.WriteLine(GameHost.Click(line.Substring(5).Trim(), 1f) ? "held" : "no such object");
			else if (line.StartsWith("wait ") && float.TryParse(line.Substring(5), NumberStyles.Float, CultureInfo.InvariantCulture, out float s))
				GameHost.Wait(s);
			else if (line.Length > 0)
				System.Console.WriteLine("commands: show | click NAME | hold NAME | wait SECONDS | quit");
		}
	}
}
