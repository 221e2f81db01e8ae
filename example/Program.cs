// The start: does the host's part that Unity would do. Loads the scene DarkTest and runs SECONDS of
// game time, applying each input line "TIME PATH X [Y]" from standard input at its time; every
// second it prints the time, the player's health slider, the two HUD texts and the live enemies.
// A scene with no builder (TheEnd, MainMenu) ends the run.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

var culture = CultureInfo.InvariantCulture;
float seconds = float.Parse(args[0], culture);
var input = Console.In.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
    .Select(line => line.Split(" ", StringSplitOptions.RemoveEmptyEntries))
    .OrderBy(words => float.Parse(words[0], culture)).ToList();
int next = 0;

UnityEngine.Random.InitState(1);
Engine.SceneLoaded += name => Console.WriteLine("scene " + name);
DarkTest.Register();
Engine.Play("DarkTest");
while (Time.time < seconds - 0.001f && Engine.scene == "DarkTest")
{
    for (; next < input.Count && float.Parse(input[next][0], culture) <= Time.time + 0.001f; next++)
    {
        var words = input[next];
        Engine.Set(words[1], float.Parse(words[2], culture), words.Length > 3 ? float.Parse(words[3], culture) : 0);
    }
    Engine.Step();
    var player = UnityEngine.Object.FindObjectOfType<PlayerController>();
    if (player != null && Math.Round(Time.time / Time.deltaTime) % 50 == 0)
    {
        Console.WriteLine($"{Time.time:0}s health {player.playerHealthSlider.value:0} | {player.textSignal.text} | " +
            $"{player.textSpawners.text} | enemies {UnityEngine.Object.FindObjectsOfType<Enemy>().Length}");
    }
}
