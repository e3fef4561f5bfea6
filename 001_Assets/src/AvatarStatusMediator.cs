/*
 * Shows an avatar's online or offline badge and, when FolowCamera is set, moves its UI to a screen
 * position converted to canvas units.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvatarStatusMediator : BaseMediator
{
    public bool FolowCamera = true;
    public int YOfset = -40;

    private GameObject StatusOnline;
    private GameObject StatusOffline;
    private GameObject StatusInMatchline;

    public AvatarView Avatar;

    public int XOfset;

    private Vector3 _pos;
    private Canvas canvas;

    public Vector3 Position
    {
        set
        {
            if (!FolowCamera)
                return;

            if (UI == null) return;
            // Measures from the screen centre in canvas units, less the offset. With a width of
            // 1920, scaleFactor 2, x 1200 and XOfset 0, the result is (1200 - 960) / 2 = 120.
            // Screen.width / 2 is integer division.
            SetXTo(UI, (value.x - Screen.width / 2) / canvas.scaleFactor - XOfset);
            SetYTo(UI, (value.y - Screen.height / 2) / canvas.scaleFactor - YOfset);
        }
    }

    protected override void OnInit()
    {
        canvas = Assets.Scripts.Pool.Pool.UI.MainCanvas.GetComponent<Canvas>();
        StatusOnline = GetChildGameObject("StatusOnline");
        StatusOffline = GetChildGameObject("StatusOffline");
        StatusInMatchline = GetChildGameObject("StatusPlayingMatch");
        UpdateStatus();
        base.OnInit();
    }

    public void UpdateStatus()
    {
        // Online and offline are set as opposites, and the in-match badge is always hidden.
        StatusOnline.SetActive(Avatar.IsOnline);
        StatusOffline.SetActive(!Avatar.IsOnline);
        StatusInMatchline.SetActive(false);
    }
}
