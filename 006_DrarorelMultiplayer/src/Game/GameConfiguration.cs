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

        /// <summary>
        /// The regular stages of the stage selection are the PvP ones; adventure stages are PvE.
        /// </summary>
        REGULAR = PvP,

        ADVENTURE_PVE = PvE,

        /// <summary>
        /// The stages two humans play on, whose opponent's shot the client replays (ShotStartEventProcessor).
        /// </summary>
        FFA = PvP,

        Collection,

        PackagesARS,

    }



    /// <summary>
    /// Stored as a byte, so at most 256 members.
    /// </summary>
    [Serializable]

    public enum GameType : byte

    {

        Pool8BallSi,

        EightBall = Pool8BallSi,

        EightBallPool = Pool8BallSi,

        Type8Ball = Pool8BallSi,

        /// <summary>
        /// The AI tools' name for the pool table game.
        /// </summary>
        PocketBilliardPoolEvolution = Pool8BallSi,

        Pool9Ball,

        NineBall = Pool9Ball,

        NineBallPool = Pool9Ball,

        Carom,

        DrunkenCarom

    }

}
