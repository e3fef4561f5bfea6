using System;



namespace Drarorel.Multiplayer.Game

{

    /// <summary>
    /// Members take default values 0, 1 and 2 in order; adding one in the middle shifts the rest.
    /// </summary>
    public enum StageType

    {

        Practice, //تمرین

        PvE, //بازی در برابر حریف هوشمند

        PvP, //بازی در برابر حریف انسانی

    }



    /// <summary>
    /// Stored as a byte, so at most 256 members.
    /// </summary>
    [Serializable]

    public enum GameType : byte

    {

        Pool8BallSi

    }

}
