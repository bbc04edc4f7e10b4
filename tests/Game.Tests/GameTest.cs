using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using UnityEngine;

using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests {

  // Engine and game state is static: each test starts from a reset engine, fresh game statics,
  // the host's scene builders and an empty save folder.
  public abstract class GameTest : IDisposable {

    protected readonly string saveFolder;

    protected GameTest() {
      saveFolder = Directory.CreateTempSubdirectory("game-tests").FullName;
      Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", saveFolder);
      Restart();
    }

    // The game's statics as they stood before any test ran.
    static readonly Dictionary<FieldInfo, object> _initialStatics = new Dictionary<FieldInfo, object>();

    static GameTest() {
      foreach (Type type in typeof(ChefWars.Game).Assembly.GetTypes()) {
        if (type.IsGenericTypeDefinition) {
          continue;
        }
        foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
          if (field.IsLiteral is false && field.IsInitOnly is false) {
            _initialStatics[field] = field.GetValue(null);
          }
        }
      }
    }

    // Resets the engine, the sign-in service and every static of the game (a fresh empty
    // collection where one stood), keeping the saves, and registers the host's scene builders.
    protected void Restart() {
      Engine.Reset();
      GooglePlayGames.PlayGamesPlatform.Reset();
      foreach (KeyValuePair<FieldInfo, object> initial in _initialStatics) {
        object value = initial.Value;
        if (value is System.Collections.ICollection) {
          value = Activator.CreateInstance(value.GetType());
        }
        initial.Key.SetValue(null, value);
      }
      Host.Scenes.Register();
    }

    // Loads MainScene as the engine starts, and runs until nothing is pending.
    protected void StartGame() {
      UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("MainScene");
      Engine.RunUntilIdle();
    }

    // One input of the player's, as the host takes it, then frames until nothing is pending.
    protected string Input(string line) {
      Host.Program.Run(line);
      Engine.RunUntilIdle();
      return Host.Program.Screen();
    }

    protected ChefWars.Player Player {
      get { return ChefWars.Game.GetComponent<ChefWars.Player>(); }
    }

    protected static T Game<T>() {
      return ChefWars.Game.GetComponent<T>();
    }

    public void Dispose() {
      Engine.Reset();
      Directory.Delete(saveFolder, true);
    }
  }

}
