/*
 * Holds the game's shared locators and services as static fields reachable from anywhere through
 * Pool. Model, Controller, Service and Sfx start null and must be set before use, while Assets and
 * Observer read through to CommonLocator on each access.
 */
using System;

namespace Assets.Scripts.Pool {
  public class Pool {

    public static ModelLocator Model;
    public static ControllerLocator Controller;
    public static ServiceLocator Service;
    public static FactoriesLocator Factory = new FactoriesLocator();
    public static PoolDefs Defs = new PoolDefs();
    public static PoolUIManager UI = new PoolUIManager();
    public static SfxManager Sfx;
    /// <summary>
    /// Runs the game's commands one at a time, in the order they are added.
    /// </summary>
    public static CommandQueue CmdQueue = new CommandQueue();
    public static IAssetManager Assets { get { return CommonLocator.Assets; } }
    public static IGlobalObserver Observer { get { return CommonLocator.Observer; } }
    public static PoolNotifications Notifications = new PoolNotifications();

    /// <summary>
    /// One System.Random shared by the whole game.
    /// </summary>
    public static Random Random = new Random();
    public static Localization Loc = new Localization();

    public Pool() {

    }
  }
}
