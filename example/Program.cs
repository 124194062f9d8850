using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using UnityEngine;

// Usage: SERVER APPID DATA_DIR, then one command a line on standard input.
if (args.Length != 3)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- SERVER APPID DATA_DIR");
    return 2;
}
var scene = Scene.Build(args[0], args[1], args[2]);
Console.WriteLine("scene built; commands: tilt X Y Z, hand left|right, pause, resume, wait S, cursor, mesh on|off, spawn, spawnat X Y Z, despawn, sound N P, ad [reward], continue, state, quit");

var lines = new BlockingCollection<string>();
_ = Task.Run(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null)
        lines.Add(line);
    lines.CompleteAdding();
});
while (!lines.IsCompleted)
{
    // Frames run in real time between the commands.
    Player.Run(1f / 60);
    while (lines.TryTake(out var line))
        if (!scene.Command(line))
            return 0;
}
return 0;
