/*
 * Keeps one shared registry of minigames keyed by type; callers fill it with AddMinigame, read it
 * by type or as a list, and Reset swaps in an empty table.
 */
using Drarorel.Multiplayer.Content;
using System.Collections.Generic;

namespace Assets.Scripts.Pool.Defs
{
  public class MinigamesDef
  {
    private static MinigamesDef instance;

    private Dictionary<MinigameTypes, Minigame> minigames;

    private MinigamesDef()
    {
      minigames = new Dictionary<MinigameTypes, Minigame>();
    }

    public static MinigamesDef Instance
    {
      get
      {
        return instance ?? (instance = new MinigamesDef());
      }
    }

    public void AddMinigame(Minigame minigame)
    {
      // Dictionary.Add throws when that type is already registered, so each type is added once
      // between Resets.
      minigames.Add(minigame.Type, minigame);
    }

    public Minigame GetMinigame(MinigameTypes type)
    {
      Minigame minigame;
      // Leaves the default value when the type is absent.
      minigames.TryGetValue(type, out minigame);
      return minigame;
    }

    public List<Minigame> AllMinigames()
    {
      var minigamesList = new List<Minigame>();
      foreach (var minigame in minigames)
      {
        minigamesList.Add(minigame.Value);
      }
      return minigamesList;
    }

    public void Reset()
    {
      minigames = new Dictionary<MinigameTypes, Minigame>();
    }
  }
}
