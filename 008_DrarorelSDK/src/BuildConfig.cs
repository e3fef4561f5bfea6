/*
 * Holds the game server type, parsed case-insensitively from "live" when the class loads.
 */
namespace Drarorel.SDK
{
    using System;


    public class BuildConfig
    {
        public static GameServerType GameServer = (GameServerType)Enum.Parse(typeof(GameServerType), "live", true);
    }
}
