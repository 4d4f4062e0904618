// Starts the game: dotnet run --project example -- DATA_DIR, then one command a line.
using System;

if (args.Length < 1) {
	Console.Error.WriteLine ("usage: dotnet run --project example -- DATA_DIR");
	return 1;
}

MainScene.Build (args [0]);
Console.WriteLine (MainScene.Status ());
string tempLine;
while ((tempLine = Console.ReadLine ()) != null) {
	Console.WriteLine (MainScene.Command (tempLine));
}
UnityEngine.PlayerPrefs.Save ();
return 0;
