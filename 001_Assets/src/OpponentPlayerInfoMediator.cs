using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Assets;
using Assets.Scripts.Pool.Events.Feedback;
using Assets.Scripts.Pool.Events.Game;
using Assets.Scripts.Pool.Events.LobbyEvents;
using Assets.Scripts.Pool.Events.MatchMenu;
using Assets.Scripts.Pool.GUIs;
using Assets.Scripts.Pool.GUIs.Lobby;
using Assets.Scripts.Pool.GUIs.MainMenu;
using Assets.Scripts.Pool.GUIs.MatchGui;
using Assets.Scripts.Pool.GUIs.RankingGui;
using Assets.Scripts.Pool.PocketCoin;
using Assets.Scripts.Pool.Utils;
using Assets.Scripts.Pool.Utils.Helpers;
using Assets.Scripts.Pool.Utils.Time;
using Assets.Scripts.Pool.View.GUIs;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Users;
using UnityEngine;
using UnityEngine.UI;
using Drarorel.ClientSDK.Core.Tweener;

/// <summary>
/// Profile panel for the opponent in the match menu.
/// </summary>
public class OpponentPlayerInfoMediator : ProfileMediator, IMatchMenuMediator
{
    protected override Assets.Scripts.Pool.Service.DrarorelPlatform.PoolGameUser User()
    {
        return Pool.Model.Opponent;
    }

    public RectTransform BoundingRectangle()
    {
        // Before init the panel's children do not exist, so this returns null.
        if (!inited)
        {
            return null;
        }

        return this.GetComponentFromChildWithName<RectTransform>("OpponentPlayerInfo", UI);
    }
}
