/*
 * Runs a single Scene from commands on standard input, one per line, until input ends. Input words
 * go through Scene.Send, Play clicks the menu's play button directly, and wait advances time and
 * then prints Status followed by a blank line.
 */
using System;
using System.Globalization;
using UnityEngine;

// The host: builds the scene, reads one typed command a line and prints the status after each wait.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
var scene = new Scene();
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    // Parses under the invariant culture set above, so 0.5 is written with a dot. A missing or
    // non-numeric word throws and stops the program.
    float Number(int index) => float.Parse(words[index]);
    switch (words[0])
    {
        case "Move":
            scene.Send("Move", new Vector2(Number(1), 0f));
            break;
        case "Jump":
        case "Click":
            scene.Send(words[0], Number(1));
            break;
        case "Point":
            scene.Send("Point", new Vector2(Number(1), Number(2)));
            break;
        case "Play":
            scene.playButton.Click();
            break;
        case "wait":
            scene.Wait(Number(1));
            Console.WriteLine(scene.Status());
            Console.WriteLine();
            break;
        default:
            Console.WriteLine($"unknown command: {line}");
            break;
    }
}
Engine.Quit();
