// The program's start: plays the Unity player's part. It builds LoadingScene, runs the frames in step with the clock
// and reads the player's input as typed commands, one a line (see Host.Run).
using System;

public static class Program
{
	public static void Main(string[] args)
	{
		var host = new Host();
		host.Start();
		host.Run(Console.In);
	}
}
