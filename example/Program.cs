// The host's part: loads the scene (the main camera and the GameMain object), then runs it from
// lines on standard input: "tap X Y", "wait S" and "show". The end of input quits.
using System;
using System.Globalization;
using Play;
using UnityEngine;
using UnityEngine.UI;

const float FRAME = 1 / 30f;

Screen.SetResolution(640, 960, false);
GameObject camera = new GameObject("Main Camera");
camera.transform.position = new Vector3(0, 10, 0);
camera.AddComponent<Camera>().orthographicSize = 4.8f;
GameObject main = new GameObject("GameMain");
main.AddComponent<GameMain>();
Host.Frame(FRAME);

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 3 && words[0] == "tap")
    {
        Vector3 position = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
        Host.SetMouse(position, true);
        Host.Frame(FRAME);
        Host.SetMouse(position, false);
        Host.Frame(FRAME);
    }
    else if (words.Length == 2 && words[0] == "wait")
    {
        for (int i = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / FRAME); i > 0; i--)
        {
            Host.Frame(FRAME);
        }
    }
    else if (words.Length == 1 && words[0] == "show")
    {
        foreach (Transform transform in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            Text text = transform.GetComponent<Text>();
            Console.WriteLine(transform.gameObject.name + " " + transform.position + (text == null ? "" : " " + text.text));
        }
    }
    else if (words.Length > 0)
    {
        Console.WriteLine("lines: tap X Y | wait S | show");
    }
}
UnityEngine.Object.Destroy(main);
