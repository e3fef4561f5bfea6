/*
 * Base for message-style notifications. Init hides the UI, finds the header, message and icon
 * group, and lets the subclass fill them through SetContent before base init. It then wires two
 * buttons to Hide, each with a different flag. PlayAnimation sets the Show trigger and schedules
 * hiding after the serialized show or hide duration.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class BaseMessageNotificationMediator : PoolNotificationBaseMediator
{
    protected UnityEngine.UI.Text header;
    protected UnityEngine.UI.Text message;
    
    protected GameObject iconGroup;
    
    private Animator animator;
    private bool HideOnStart;
    
    [SerializeField] private float _showDurationInSecs = 2f;
    [SerializeField] private float _hideDurationInSecs = 1f;
    
    protected abstract void SetContent();
    
    public override void Show()
    {
        HideOnStart = true;
    }

    protected override void OnInit()
    {
        UI.SetActive(false);
        
        header = GetTextField("TextHeader");
        message = GetTextField("TextMessage");

        animator = UI.GetComponent<Animator>();
        iconGroup = GetChildGameObject("IconGroup");
        
        // SetContent runs before base.OnInit, so the subclass can rely on header, message and
        // iconGroup being assigned.
        SetContent();
       
        base.OnInit();
        
        AttachButtonListener("Button", CloseWithCallback);
        AttachButtonListener("MessageParentAnimated", MessageReaded);
    }
    
    private void MessageReaded()
    {
        Hide(true);
    }

    public override void PlayAnimation(bool ToOpen)
    {
        if (ToOpen)
        {
            StartCoroutine(HideAfter(_showDurationInSecs, false));
            UI.SetActive(true);
        }
        else
        {
            StartCoroutine(HideAfter(_hideDurationInSecs, true));
        }

        animator.SetTrigger("Show");
    }
    
    private void CloseWithCallback()
    {
        Hide(false);
    }
}
