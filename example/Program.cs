// The start: does the mod loader's part (and, on the stand-ins, the game's) for a game folder.
// Usage: dotnet run --project example -- <game folder>
using System;
using System.IO;
using BepInEx;
using Obeliskial_Options;
using UnityEngine;

if (args.Length < 1)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- <game folder>");
    return 1;
}
Paths.ConfigPath = Path.Combine(Path.GetFullPath(args[0]), "BepInEx", "config");

// The loader adds the plug-in to a new GameObject; its Awake starts everything.
new GameObject("BepInEx_Manager").AddComponent<Options>();
Console.WriteLine($"settings: {Path.Combine(Paths.ConfigPath, "Obeliskial_Options.cfg")}");

// An event reply whose dice fail for two characters.
var reply = new EventReplyData
{
    SsRoll = true, SsRollTarget = Enums.RollTarget.Character, SsRollNumber = 10, SsRollNumberCritical = 18,
    FlResult = "The bridge gives way.", SsResult = "You cross the bridge.", SscResult = "You cross and find a chest.",
};
var rolls = new[] { new CharRollData { HeroName = "First hero", Roll = 3 }, new CharRollData { HeroName = "Second hero", Roll = 5 } };
var events = new GameObject("EventManager").AddComponent<EventManager>();
events.SelectReply(reply, rolls);
foreach (CharRollData r in rolls) Console.WriteLine($"event: {r.HeroName} rolled {r.Roll} of {reply.SsRollNumber}: {(r.IsSuccess() ? "success" : "fail")}");
Console.WriteLine($"event: critical {events.ResultCritical}; result \"{events.ResultData}\"; title {events.ResultTitle}; " +
    $"winners [{string.Join(", ", events.Result.CharWinner)}], any success {events.Result.IsThereSuccess}, any fail {events.Result.IsThereFail}");
return 0;
