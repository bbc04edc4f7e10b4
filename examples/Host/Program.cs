// The start: does the engine's part. It builds the scenes, loads MainScene, runs frames, takes the
// player's inputs from standard input and prints the screen after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

using ChefWars;


namespace Host {

  public static class Program {

    public static int Main(string[] args) {

      Scenes.Register();
      UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("MainScene");
      Engine.RunUntilIdle();
      Console.Write(Screen());

      string line;
      while (Engine.quitRequested is false && (line = Console.ReadLine()) != null) {
        if (line.Trim() == string.Empty) {
          continue;
        }
        Console.WriteLine("> " + line);
        Run(line);
        Engine.RunUntilIdle();
        Console.Write(Screen());
      }

      return 0;
    }


    // One input of the player's: click NAME, key NAME, call Type.Method [args] or lowmemory. An
    // exception is logged in one line, as a script's is, and the next input is read.
    public static void Run(string line) {
      try {
        Input(line);
      }
      catch (Exception e) {
        if (e is TargetInvocationException) {
          e = e.InnerException;
        }
        UnityEngine.Debug.LogError(e.GetType().Name + ": " + e.Message);
      }
    }


    static void Input(string line) {

      string[] parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
      string verb = parts[0];
      string rest = parts.Length > 1 ? line.Trim().Substring(verb.Length).Trim() : string.Empty;

      if (verb == "click") {
        // The button of the topmost open scene that has one, as a touch reaches it.
        List<UnityEngine.SceneManagement.Scene> order = Enumerable.Range(0, UnityEngine.SceneManagement.SceneManager.sceneCount)
          .Select(UnityEngine.SceneManagement.SceneManager.GetSceneAt).ToList();
        Button button = Active<Button>().Where(b => b.name == rest && b.interactable)
          .OrderByDescending(b => order.FindIndex(scene => scene == b.gameObject.scene)).FirstOrDefault();
        if (button == null) {
          Console.WriteLine("(no active button " + rest + ")");
          return;
        }
        button.onClick.Invoke();
      }
      else if (verb == "key") {
        Engine.ReleaseKey((KeyCode)Enum.Parse(typeof(KeyCode), rest));
      }
      else if (verb == "call") {
        Call(parts[1], parts.Skip(2).ToArray());
      }
      else if (verb == "lowmemory") {
        Engine.RaiseLowMemory();
      }
      else {
        Console.WriteLine("(unknown input: " + line + ")");
      }
    }


    // A public static method, or a public method of the active component of that type; the value it
    // returns is printed, a collection item by item.
    static void Call(string typeAndMethod, string[] args) {

      int dot = typeAndMethod.LastIndexOf('.');
      string typeName = typeAndMethod.Substring(0, dot);
      string methodName = typeAndMethod.Substring(dot + 1);

      Type type = typeof(Game).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName || t.FullName == typeName);
      if (type == null) {
        Console.WriteLine("(no type " + typeName + ")");
        return;
      }

      MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)
        .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length >= args.Length);
      if (method == null) {
        Console.WriteLine("(no method " + typeAndMethod + " for " + args.Length + " arguments)");
        return;
      }

      object target = null;
      if (method.IsStatic is false) {
        target = Active<MonoBehaviour>().FirstOrDefault(c => type.IsInstanceOfType(c));
        if (target == null) {
          Console.WriteLine("(no active " + typeName + ")");
          return;
        }
      }

      ParameterInfo[] parameters = method.GetParameters();
      object[] values = new object[parameters.Length];
      for (int i = 0; i < parameters.Length; i++) {
        // A value left out is the parameter's default, or null (a callback the host can't give).
        if (i < args.Length) {
          values[i] = Convert(args[i], parameters[i].ParameterType);
        }
        else if (parameters[i].IsOptional) {
          values[i] = parameters[i].DefaultValue;
        }
      }

      object value = method.Invoke(target, values);
      if (method.ReturnType == typeof(void)) {
        return;
      }
      if (value is System.Collections.IEnumerable items && value is string is false) {
        foreach (object item in items) {
          Console.WriteLine("- " + item);
        }
        return;
      }
      Console.WriteLine("= " + (value ?? "null"));
    }


    static object Convert(string text, Type type) {
      if (text == "null") {
        return null;
      }
      if (type.IsEnum) {
        return Enum.Parse(type, text);
      }
      return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }


    // The components of that type on active objects of the open scenes and the persistent ones.
    public static IEnumerable<T> Active<T>() where T : Component {
      foreach (GameObject root in Roots()) {
        foreach (T component in root.GetComponentsInChildren<T>(false)) {
          yield return component;
        }
      }
    }


    static IEnumerable<GameObject> Roots() {
      var roots = new List<GameObject>();
      for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++) {
        roots.AddRange(UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).GetRootGameObjects());
      }
      if (Game.instance != null) {
        roots.AddRange(Game.instance.gameObject.scene.GetRootGameObjects().Where(r => roots.Contains(r) is false));
      }
      return roots;
    }


    // Each open scene's active texts and images, the persistent objects last.
    public static string Screen() {

      var lines = new List<string>();
      var scenes = new List<UnityEngine.SceneManagement.Scene>();
      for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++) {
        scenes.Add(UnityEngine.SceneManagement.SceneManager.GetSceneAt(i));
      }
      if (Game.instance != null) {
        scenes.Add(Game.instance.gameObject.scene);
      }

      foreach (var scene in scenes) {
        lines.Add("== " + scene.name);
        foreach (GameObject root in scene.GetRootGameObjects()) {
          foreach (Component component in root.GetComponentsInChildren<Component>(false)) {
            if (component is TMP_Text text && string.IsNullOrEmpty(text.text) is false) {
              lines.Add("  " + component.name + ": " + text.text);
            }
            else if (component is Image image && image.sprite != null) {
              lines.Add("  " + component.name + ": [" + image.sprite.name + "]");
            }
          }
        }
      }

      return "-- screen\n" + string.Join("\n", lines) + "\n-- end of screen\n";
    }
  }

}
