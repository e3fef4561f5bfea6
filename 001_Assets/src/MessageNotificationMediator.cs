/*
 * Shows a header-and-message notification. OnInit fills both texts from HeaderNotificationData and
 * keeps the UI inactive until PlayAnimation(true) activates it and schedules HideAfter with the
 * show duration.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageNotificationMediator : PoolNotificationBaseMediator
{
#region priavteMembers

    HeaderNotificationData _data;
    Text _header;
    Text _message;
    protected GameObject _iconGroup;
    Animator _animator;
    bool HideOnStart = false;

    [SerializeField]
    float _showDurationInSecs = 2f;

    [SerializeField]
    float _hideDurationInSecs = 1f;
    #endregion
    public override void Show()
    {
        this.HideOnStart = true;
    }

    protected override void OnInit()
    {
        // The close button hides the notification and then runs the data's Handler; tapping the
        // message itself only hides it.
        AttachButtonListener("Button", CloseWithCallback);
        AttachButtonListener("MessageParentAnimated", MessageReaded);
        this.UI.SetActive(false);
        _data = (HeaderNotificationData)Data;
        _header = GetTextField("TextHeader");
        _header.text = _data.Header;

        _message = GetTextField("TextMessage");
        _message.text = _data.Text;

        _animator = this.UI.GetComponent<Animator>();
        _iconGroup = GetChildGameObject("IconGroup");

        base.OnInit();
    }

    void MessageReaded()
    {
        Hide(true);
    }

    public override void PlayAnimation(bool ToOpen)
    {
        if (ToOpen == true)
        {
            StartCoroutine(HideAfter(_showDurationInSecs, false));
            this.UI.SetActive(true);
        }
        else
        {
            StartCoroutine(HideAfter(_hideDurationInSecs, true));
        }

        // The same Show trigger is set for opening and closing; only the HideAfter arguments
        // differ.
        _animator.SetTrigger("Show");
    }

    private void CloseWithCallback()
    {
        Hide(false);
        // Handler is optional; when it is null, the callback is skipped.
        if (_data.Handler != null)
        {
            _data.Handler.Invoke();
        }
    }

}
