// Starts the game on the Unity stand-in, then plays one command a line from standard input.
using System;

Game.Start();
Console.WriteLine(Game.Screen());
string line;
while (Game.running && (line = Console.ReadLine()) != null)
{
	Console.WriteLine(Game.Do(line));
}
