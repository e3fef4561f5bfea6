/*
 * Keeps in-world free coins in step with the model's FreeCoinsState. Spawn points are the children
 * of "RandomCoin", keyed by GameObject name. On each FreeCoinsStateUpdateEvent, UpdateState
 * creates or replaces coin instances under the named points. It stores them in currentFreeCoins at
 * the same index as in CoinsOnPositions. A collected coin is cleared from that array, reported by
 * position ID and shown with a popup, and its object is destroyed once its tap animation ends.
 * FreeCoinViewedEvent steps the camera through the coins that remain. OnInit adds the listeners
 * and DoDestroy removes them.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Camera;
using Assets.Scripts.Pool.View.FreeCoin;
using Drarorel;

public class FreeCoinMediator : BaseMediator
{
    /// <summary>
    /// Spawn-point names must be unique, because Dictionary.Add throws on a duplicate name.
    /// </summary>
    private Dictionary<string, Transform> randomCoinsPositions;
    [SerializeField]
    private GameObject coinPrefab;
    /// <summary>
    /// Indexed by position in CoinsOnPositions, not by spawn point. A null slot means there is no
    /// live coin at that index.
    /// </summary>
    private FreeCoin[] currentFreeCoins;
    
    /// <summary>
    /// Index where the next camera-cycle search starts.
    /// </summary>
    private int lastViewedCoinIndex;
    
    protected override void OnInit()
    {
        base.OnInit();
        Assets.Scripts.Pool.Pool.Observer.AddListener<FreeCoinsStateUpdateEvent>(HandleFreeCoinsStateUpdate);
        Assets.Scripts.Pool.Pool.Observer.AddListener<Assets.Scripts.Pool.Events.FreeCoin.FreeCoinViewedEvent>(HandleFreeCoinViewed);
        this.randomCoinsPositions = new Dictionary<string, Transform>();
        Transform positionsContainer = this.GetComponentFromChildWithName<Transform>("RandomCoin");
        foreach (Transform t in positionsContainer)
        {
            randomCoinsPositions.Add(t.gameObject.name, t);
        }

        this.currentFreeCoins = new FreeCoin[randomCoinsPositions.Count];
    }

    protected override void DoDestroy()
    {
        Assets.Scripts.Pool.Pool.Observer.RemoveListener<FreeCoinsStateUpdateEvent>(HandleFreeCoinsStateUpdate);
        Assets.Scripts.Pool.Pool.Observer.RemoveListener<Assets.Scripts.Pool.Events.FreeCoin.FreeCoinViewedEvent>(HandleFreeCoinViewed);
    }

    private void HandleFreeCoinViewed(Assets.Scripts.Pool.Events.FreeCoin.FreeCoinViewedEvent e)
    {
        bool foundDirty = false;
        // Searches from lastViewedCoinIndex to the end, then wraps from 0. For example, with
        // length 4, index 2 and coins at 0 and 3, it picks 3, and the index then becomes 4 and
        // wraps to 0.
        for (int i = lastViewedCoinIndex; i < currentFreeCoins.Length; i++)
        {
            if (currentFreeCoins[i] != null)
            {
                foundDirty = true;
                lastViewedCoinIndex = i;
                break;
            }
        }
        if (!foundDirty)
        {
            for (int i = 0; i < lastViewedCoinIndex; i++)
            {
                if (currentFreeCoins[i] != null)
                {
                    foundDirty = true;
                    lastViewedCoinIndex = i;
                    break;
                }
            }            
        }

        if (foundDirty)
        {
            Assets.Scripts.Pool.Pool.Observer.FireEvent<CameraMoveToPointEvent>(new CameraMoveToPointEvent(currentFreeCoins[lastViewedCoinIndex].transform.position));
            lastViewedCoinIndex++;
            if (lastViewedCoinIndex >= currentFreeCoins.Length)
            {
                lastViewedCoinIndex = 0;
            }
        }
    }

    private void HandleFreeCoinsStateUpdate(FreeCoinsStateUpdateEvent e)
    {
        this.UpdateState(e.isForceUpdate);
    }

    private void RemoveCoin(string key)
    {
        // Throws KeyNotFoundException for an unknown name. Both callers check ContainsKey first.
        // Only the first child of the spawn point is removed.
        Transform t = this.randomCoinsPositions[key];
        if (t.childCount > 0)
        {
            GameObject existingCoin = t.GetChild(0).gameObject;
            FreeCoin fc = existingCoin.GetComponent<FreeCoin>();
            // Unsubscribes before destroying, so the removed coin's events no longer reach this
            // mediator.
            fc.OnAnimComplete -= this.HandleCoinAnimComplete;
            fc.OnCollected -= HandleCoinCollected;
            Destroy(existingCoin);
        }
    }

    private void UpdateState(bool isForceUpdate)
    {
        Drarorel.Multiplayer.Gambling.FreeCoinsState fcState = Assets.Scripts.Pool.Pool.Model.FreeCoinsState;
        // The array grows to match the model but never shrinks.
        if (fcState.CoinsOnPositions.Length > this.currentFreeCoins.Length)
        {
            System.Array.Resize(ref this.currentFreeCoins, fcState.CoinsOnPositions.Length);
        }
        Debug.Log("FORCE:  " + isForceUpdate);
        if (isForceUpdate)
        {
            // A forced update clears every spawn point named in the state and every tracked coin.
            // The loop below then sees all slots as null and recreates each coin with playAnim
            // true.
            for (int i = 0; i < fcState.CoinsOnPositions.Length; i++)
            {
                Drarorel.Item32 currentPlacement = fcState.CoinsOnPositions[i];
                if (this.randomCoinsPositions.ContainsKey(currentPlacement.Name) == true)
                {
                    RemoveCoin(currentPlacement.Name);
                }
            }

            for (int i = 0; i < this.currentFreeCoins.Length; i++)
            {
                if (this.currentFreeCoins[i] != null)
                {
                    this.currentFreeCoins[i].OnAnimComplete -= this.HandleCoinAnimComplete;
                    this.currentFreeCoins[i].OnCollected -= HandleCoinCollected;
                    Destroy(this.currentFreeCoins[i].gameObject);
                }
                this.currentFreeCoins[i] = null;
            }
        }

        for (int i = 0; i < fcState.CoinsOnPositions.Length; i++)
        {
            Drarorel.Item32 currentPlacement = fcState.CoinsOnPositions[i];
            if (this.randomCoinsPositions.ContainsKey(currentPlacement.Name) == true)
            {
                // A value of 0 or less leaves any existing coin at that spot untouched.
                if (currentPlacement.Value > 0)
                {
                    FreeCoin fc = this.currentFreeCoins[i];
                    // Replaces the coin when the slot is empty or the value tier changed. Old 5
                    // and new 12 moves from tier 1 to tier 10, so the coin is replaced; old 12 and
                    // new 25 only updates Value.
                    if (fc == null || CheckSameGfxPrefab(fc.Value, currentPlacement.Value) == false)
                    {
                        RemoveCoin(currentPlacement.Name);
                        GameObject coinGo = Instantiate(coinPrefab);
                        Transform t = this.randomCoinsPositions[currentPlacement.Name];
                        coinGo.transform.parent = t;
                        coinGo.transform.localPosition = Vector3.zero;
                        // Only brand-new coins play the spawn animation. A tier swap passes false,
                        // so Init sets the "GeneratedBefore" trigger.
                        this.InitCoin(coinGo, currentPlacement.Value, currentPlacement.Name, fc == null, i);
                    }
                    else
                    {
                        fc.Value = currentPlacement.Value;
                    }
                }
            }
            else
            {
                Drarorel.Diagnostics.Logger.WriteError(string.Format("Unable to place a coin on spot {0}", currentPlacement.Name));
            }
        }
    }

    private void InitCoin(GameObject coinGo, int value, string placementID, bool playAnim, int i)
    {
        Transform coinTransform = coinGo.transform.Find("Coin").transform;
        FreeCoin fc = coinGo.GetComponent<FreeCoin>();
        // Values 1–9 use Coin1 and 10–29 use Coin10; anything else, including 30 and above, uses
        // Coin30. The matching gfx tier is passed to Init.
        if (value > 0 && value < 10)
        {
            coinTransform.Find("Coin1").gameObject.SetActive(true);
            fc.Init(value, 1, placementID, playAnim);
        }
        else if (value >= 10 && value < 30)
        {
            coinTransform.Find("Coin10").gameObject.SetActive(true);
            fc.Init(value, 10, placementID, playAnim);
        }
        else
        {
            coinTransform.Find("Coin30").gameObject.SetActive(true);
            fc.Init(value, 30, placementID, playAnim);
        }
        fc.OnAnimComplete += this.HandleCoinAnimComplete;
        fc.OnCollected += HandleCoinCollected;

        this.currentFreeCoins[i] = fc;
    }

    /// <summary>
    /// Raised after the tap particles finish. It may fire on more than one frame before the destroy
    /// takes effect.
    /// </summary>
    private void HandleCoinAnimComplete(FreeCoin fc)
    {
        Destroy(fc.gameObject);
    }

    private void HandleCoinCollected(FreeCoin fc)
    {
        // Clears every slot that references the collected coin, so later updates treat those
        // indexes as empty.
        for (int i = 0; i < this.currentFreeCoins.Length; i++)
        {
            if (this.currentFreeCoins[i] == fc)
            {
                this.currentFreeCoins[i] = null;
            }
        }
        // Reports the collection by the coin's position ID.
        Assets.Scripts.Pool.Pool.Service.Platform.GameMsgProvider.CollectFreeCoins(fc.PositionID);

        CoinCollectedGuiMediator coinCollectedGuiView = Assets.Scripts.Pool.Pool.UI.CreateCustomView<CoinCollectedGuiMediator>(Assets.Scripts.Pool.Pool.UI.GuiParent, "UI/GUIs/FreeCoin", false);
        // The popup is placed at the spawn point's viewport position and shows the coin's value.
        coinCollectedGuiView.viewportPosition = Camera.main.WorldToViewportPoint(this.randomCoinsPositions[fc.PositionID].position);
        coinCollectedGuiView.amount = fc.Value;
    }

    /// <summary>
    /// Uses the same tier bands as InitCoin. An old value of 0 or less falls into the 30+ band.
    /// </summary>
    private bool CheckSameGfxPrefab(int oldVal, int newVal)
    {
        if (oldVal > 0 && oldVal < 10)
        {
            return newVal < 10;
        }
        else if (oldVal >= 10 && oldVal < 30)
        {
            return newVal >= 10 && newVal < 30;
        }
        else
        {
            return newVal >= 30;
        }
    }
}
