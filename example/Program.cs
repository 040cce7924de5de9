// The start: does the mod loader's part (and, on the stand-ins, the game's) for a game folder.
// Usage: dotnet run --project example -- <game folder> [game language, default en]
using System;
using System.IO;
using System.Reflection;
using BepInEx;
using ConfigManager.UI.InteractiveValues;
using Obeliskial_Options;
using UnityEngine;
using UnityEngine.EventSystems;

if (args.Length < 1)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- <game folder> [game language, default en]");
    return 1;
}
Paths.ConfigPath = Path.Combine(Path.GetFullPath(args[0]), "BepInEx", "config");

// The game's data: its language (followed when Config Language is Auto) and forty main
// characters, twenty of them with a secondary class.
Globals.Instance = new Globals { CurrentLang = args.Length > 1 ? args[1] : "en" };
for (int i = 0; i < 40; i++)
    Globals.Instance.SubClass["hero" + i] = new SubClassData { MainCharacter = true, HeroClassSecondary = i < 20 ? Enums.HeroClass.Mage : Enums.HeroClass.None };

// The loader loads every plug-in's assembly (here the config manager's), then adds each plug-in
// to a new GameObject; its Awake starts everything.
Assembly.Load("ConfigManager");
Options plugin = new GameObject("BepInEx_Manager").AddComponent<Options>();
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

// The hero selection, run as the engine runs its co-routine.
var heroSelection = new GameObject("HeroSelectionManager").AddComponent<HeroSelectionManager>();
Engine.RunCoroutine(heroSelection.StartCoContinue());
Transform pages = heroSelection.charactersPages.transform;
for (int i = 0; i < pages.childCount; i++) Console.WriteLine($"heroes: {pages.GetChild(i).name} holds {pages.GetChild(i).childCount} heroes");
Console.WriteLine($"heroes: {pages.childCount} page(s) left");

// The config manager's row for Options / Config Language, on a canvas with an event system.
var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
((RectTransform)canvas.transform).screenRect = new Rect(0, 0, 1920, 1080);
new GameObject("EventSystem", typeof(EventSystem));
var row = new InteractiveValueList(plugin.Config["Options", "Config Language"]);
row.ConstructUI(canvas);
row.dropdown.Show();
Console.WriteLine($"config UI: list opened: open {row.dropdown.IsExpanded}");
Engine.RunFrame();
Engine.RunFrame();
Click(1000, 1000);
Console.WriteLine($"config UI: clicked on the list: open {row.dropdown.IsExpanded}");
Click(100, 100);
Console.WriteLine($"config UI: clicked outside it: open {row.dropdown.IsExpanded}");
return 0;

// One frame with a left click at that screen point.
static void Click(float x, float y)
{
    Input.mousePosition = new Vector3(x, y, 0);
    Input.Press(KeyCode.Mouse0);
    Engine.RunFrame();
}
