/*
 * Holds scene references for the cue shown in a match: the cue object, a CueReplacer, its shadow,
 * and a docked position that defaults to the origin.
 */
using System;
using UnityEngine;
using Drarorel.ClientSDK.Core.Tweener;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Events;
using Drarorel.Multiplayer.Games;
using Drarorel.Net;
using Drarorel.Physics.Client;

using Drarorel.Multiplayer.Products;
using Object = UnityEngine.Object;



public class MatchCueView : MonoBehaviorDrarorel {

    public GameObject Cue;

    public CueReplacer CueReplacer;

    public GameObject Shadow;

    public Vector3 DockedPosition = Vector3.zero;
}
