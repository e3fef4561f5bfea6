/*
 * Tutorial dialog that reveals each message line by line. Each line widens from zero over a tween,
 * and the next line starts when the previous one finishes. A message arrives through
 * TutorialShowMessageEvent and is translated by the text provider. The localizable text lays it
 * out once to get line breaks and character vertex positions. Each line is then copied into its
 * own Text made from TFPrefab, positioned and widened from those vertices. Clicks on the dialog
 * and ClickedInSceneEvent both raise OnClick. The dialog stays hidden until a message arrives. A
 * message received before init is stored and played from Start.
 */
using Drarorel.ClientSDK.Core.Tweener;
using Drarorel.ClientSDK.Localization;
using System.Collections.Generic;
using Assets.Scripts.Pool;
using Drarorel.SDK.Providers;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Pool.Events.Tutorial;

public class TutorialDialogMediator : BaseMediator {

    public delegate void OnButtonClick();
    /// <summary>
    /// Raised for clicks on the dialog and for ClickedInSceneEvent alike. Nothing happens if there
    /// are no subscribers.
    /// </summary>
    public event OnButtonClick OnClick;

    [SerializeField]
    private float Speed = 1;
    [SerializeField]
    private GameObject TFPrefab;

    private string message;
    private LocalizableText text;
    private Animator anim;
    private int index;

    private UILineInfo[] LinesInfo;
    private IList<UIVertex> verts;

    private IList<Text> Texts;
    private RectTransform _transform;

    protected override void OnInit() { 
        Pool.Observer.AddListener<ClickedInSceneEvent>(HandleClickedInScene);
        Pool.Observer.AddListener<TutorialShowMessageEvent>(HandleShowMessage);

        anim = this.GetComponentFromChildWithName<Animator>("FrameAnimation");
        text = GetLocTextField("TextDialog");
        text.Localizable = false;
        text.text = string.Empty;

        // Hidden until ShowMessage activates it.
        UI.SetActive(false);

        base.OnInit();

        AttachButtonListener(UI.name, HandleClick);
    }

    public override void Start()
    {
        base.Start();
        PlayAnim();
    }

    private void HandleClickedInScene(ClickedInSceneEvent clickedInSceneEvent) {
        HandleClick();
    }

    private void HandleShowMessage(TutorialShowMessageEvent e) {
        ShowMessage(e.Message);
    }

    private void HandleClick() {
        if(OnClick != null) {
            OnClick();
        }
    }

    private void ShowMessage(string message) {
        UI.SetActive(true);
        this.message = ProviderContainer.GetText().GetText(message,true,null);
        // Before init the translated text is only stored, and Start plays it later.
        if (!inited) return;

        PlayAnim();
    }

    private void PlayAnim() {
        Tweener t = base.gameObject.GetComponent<Tweener>();
        if (t != null) {
            // Drops tween records left on this object by an earlier message before starting a new
            // reveal.
            t.tweenRecords.Clear();
        }

        if (Texts != null) {
            foreach (var lineText in Texts) {
                Destroy(lineText.gameObject);
            }
        }
        Texts = new List<Text>();


        text.text = message;
        text.gameObject.SetActive(true);
        // Forces a layout pass so cachedTextGenerator reflects the new text before its lines and
        // vertices are read.
        Canvas.ForceUpdateCanvases();
        LinesInfo = text.cachedTextGenerator.GetLinesArray();
        verts = text.cachedTextGenerator.verts;
        // The layout source stays hidden. Only the per-line copies are visible.
        text.gameObject.SetActive(false);

        index = 0;
        ShowLine();
        anim.SetTrigger("ShowAgain");
    }

    private void ShowLine(object r = null) {
        // Ends the chain: ShowLine is also the tween's completion callback, so it stops after the
        // last line.
        if (index == LinesInfo.Length) return;

        GameObject go = InstantiateChild(TFPrefab, text.transform.parent);
        Text tf = go.GetComponent<Text>();
        Texts.Add(tf);
        _transform = tf.GetComponent<RectTransform>();

        int startIndex = LinesInfo[index].startCharIdx;
        // A line ends one character before the next line's start, or at the message's end for the
        // last line. For example, with lines starting at 0 and 12, the first line is Substring(0,
        // 11).
        int endIndex = index + 1 != LinesInfo.Length ? LinesInfo[index + 1].startCharIdx -1  : message.Length;

        // Each character has four vertices. The first vertex of the line's first character and the
        // third vertex of its end character give the line's horizontal extent.
        UIVertex start = verts[startIndex * 4];
        UIVertex end = verts[((endIndex) * 4) + 2];

        SetXTo(go, start.position.x + text.transform.localPosition.x + 25.0f);
        SetYTo(go, start.position.y + text.transform.localPosition.y - 10.0f);

        tf.text = message.Substring(startIndex, endIndex - startIndex);

        float width = end.position.x - start.position.x;
        // The line starts at zero width and is revealed by widening.
        _transform.sizeDelta = new Vector2(0, _transform.rect.height);

        // Tweens the width from 0 to the full line width over (int)(width * Speed), then calls
        // ShowLine for the next line. A 300-unit line at Speed 1 gives 300.
        TweenerHelper.CustomUpdate(gameObject, UpdateLine, 0, width, (int)(width * Speed), ShowLine, Easing.Linear);

        // Incremented after scheduling, so the completion callback sees the next line's index.
        index++;
    }

    private void UpdateLine(float val) {
        _transform.sizeDelta = new Vector2(val, _transform.rect.height);
    }

    protected override void DoDestroy() {
        base.DoDestroy();

        Pool.Observer.RemoveListener<ClickedInSceneEvent>(HandleClickedInScene);
        Pool.Observer.RemoveListener<TutorialShowMessageEvent>(HandleShowMessage);
    }
}
