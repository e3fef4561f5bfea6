/*
 * Profile view bound to the match owner: it hands Pool.Model.Owner to the base profile mediator
 * and reports the OwnerPlayerInfo child's RectTransform as its bounding rectangle, or null before
 * initialisation.
 */
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Utils;
using Assets.Scripts.Pool.Utils.Time;
using Assets.Scripts.Pool.View.GUIs;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Users;
using UnityEngine;
using UnityEngine.UI;
using Drarorel.ClientSDK.Core.Tweener;

public class OwnerPlayerInfoMediator : ProfileMediator, IMatchMenuMediator
{
    protected override Assets.Scripts.Pool.Service.DrarorelPlatform.PoolGameUser User()
    {
        return Pool.Model.Owner;
    }

    public RectTransform BoundingRectangle()
    {
        if (!inited)
        {
            return null;
        }

        return this.GetComponentFromChildWithName<RectTransform>("OwnerPlayerInfo", UI);
    }
}
