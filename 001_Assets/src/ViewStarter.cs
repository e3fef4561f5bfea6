/*
 * Sets up the shared UI roots and first views when its scene object wakes. Awake picks the quality
 * level, hands the serialized parent objects to Pool.UI, and starts a coroutine. That coroutine
 * creates the club, table, avatar definition and safe views over several frames, then adds a
 * ButtonMonitor. The AppInitedEvent listener removes itself on its first call and does nothing
 * else.
 */
using UnityEngine;
using Assets.Scripts.Pool;
using Drarorel.SDK.Utilities;
using System;
using System.Collections;
using System.Linq;

public class ViewStarter : MonoBehaviour
{
    [SerializeField]
    private GameObject AvatarParent;
    [SerializeField]
    private GameObject GuiParent;
    [SerializeField]
    private GameObject MainCanvas;
    [SerializeField]
    private GameObject PopUpParent;
    [SerializeField]
    private GameObject NotificationParent;
    [SerializeField]
    private GameObject SpecialNotificationParent;
    [SerializeField]
    private GameObject SpecialPopUpParent;
    [Header("Tutorial")]
    [SerializeField]
    private bool SkipTutorial;
    [SerializeField]
    private bool ForceTutorial;
    [Header("Avatar")]
    [SerializeField]
    private GameObject AvatarDefPrefab;

    [Header("Cheating")]
    [SerializeField]
    private bool BotTargetingBlackBall;
    [SerializeField]
    private bool BotTargetingWhiteBall;

    /// <summary>
    /// Longest screen side, in pixels, below which the Fast quality level is chosen; 800x480 picks
    /// Fast, while 1280x720 does not.
    /// </summary>
    [SerializeField]
    private int NormalQualityMinScreenSize = 900;

    private UI.EventsHandler eventsHandler;

    private void Awake()
    {
        SetQuality();

        // The parents are set before the coroutine creates any views.
        Assets.Scripts.Pool.Pool.UI.AvatarParent = AvatarParent;
        Assets.Scripts.Pool.Pool.UI.GuiParent = GuiParent;
        Assets.Scripts.Pool.Pool.UI.PopUpParent = PopUpParent;
        Assets.Scripts.Pool.Pool.UI.SpecialPopUpParent = SpecialPopUpParent;
        Assets.Scripts.Pool.Pool.UI.MainCanvas = MainCanvas;
        Assets.Scripts.Pool.Pool.UI.NotificationParent = NotificationParent;
        Assets.Scripts.Pool.Pool.UI.SpecialNotificationParent = SpecialNotificationParent;

        eventsHandler = new UI.EventsHandler();

        Assets.Scripts.Pool.Pool.Observer.AddListener<AppInitedEvent>(HandleAppInited);

        // Unity runs Initing up to its first yield inside this call, so the club, table and avatar
        // definition already exist when Awake returns.
        StartCoroutine(Initing());
    }

    public IEnumerator Initing()
    {
        Assets.Scripts.Pool.Pool.UI.Club = Assets.Scripts.Pool.Pool.UI.CreateView<ClubMediator>(null, string.Empty, false);
        Assets.Scripts.Pool.Pool.UI.Table = Assets.Scripts.Pool.Pool.UI.CreateCustomView<TableMediator>(null, "Table", true);

        Assets.Scripts.Pool.Pool.Defs.AvatarViewDef = Instantiate(AvatarDefPrefab).GetComponent<Assets.Scripts.Pool.View.Avatar.AvatarViewDef>();
        Assets.Scripts.Pool.Pool.Defs.AvatarViewDef.UpdateView();
        // Each yield moves the following work to a later frame.
        yield return null;

        Assets.Scripts.Pool.Pool.UI.Safe = Assets.Scripts.Pool.Pool.UI.CreateView<SafeMediator>(null, string.Empty, false);
        yield return null;

        gameObject.AddComponent<ButtonMonitor>();
    }

    private void HandleAppInited(AppInitedEvent e)
    {
        Assets.Scripts.Pool.Pool.Observer.RemoveListener<AppInitedEvent>(HandleAppInited);
    }

    private void SetQuality()
    {
        var allLevelsNames = QualitySettings.names;
        if (Math.Max(Screen.width, Screen.height) < NormalQualityMinScreenSize)
        {
            // FindIndex gives -1 when no level is named Fast, and that value is passed on to
            // SetQualityLevel unchanged.
            QualitySettings.SetQualityLevel(allLevelsNames.ToList().FindIndex(s => s == "Fast"));
            Debug.Log("Fast quality settings set.");
        }
    }
}
