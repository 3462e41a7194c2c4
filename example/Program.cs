using System;
using UnityEngine;
using UnityEngine.SceneManagement;

// Starts the city scene (or the scene named as the argument), then reads one command a line and
// prints what the player sees after each.
Scenes.Register();
SceneManager.LoadScene(args.Length > 0 ? args[0] : "CityScene");
Engine.Frame();
Console.WriteLine(Scenes.Describe());
for (string line; (line = Console.ReadLine()) != null;)
{
    try
    {
        Scenes.Command(line);
    }
    catch (Exception e)
    {
        Console.WriteLine("error: " + e.Message);
    }
    Console.WriteLine(Scenes.Describe());
}
PlayerPrefs.Save();
