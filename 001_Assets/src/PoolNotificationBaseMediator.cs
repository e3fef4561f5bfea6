/*
 * Base for notification views. It places them under the shared notification parent and holds the
 * opening animation until initialization. Hiding either goes straight to closing and destruction
 * or runs through a subclass's closing animation.
 */
#region

using System;
using System.Collections;
using Assets.Scripts.Common.View;
using Assets.Scripts.Pool;
using UnityEngine;

#endregion

public class PoolNotificationBaseMediator : BaseMediator, INotification
{
    public bool NeedToPlayOpenAnim;
    private bool hiding;
    private NotificationData data;


    public event Action<int> OnClose;

    public NotificationData Data
    {
        get { return data; }
        set { data = value; }
    }

    /// <summary>
    /// Before OnInit has run, the open request is stored in NeedToPlayOpenAnim and replayed by
    /// OnInit.
    /// </summary>
    public virtual void Show()
    {
        if (inited)
        {
            PlayAnimation(true);
        }
        else
        {
            NeedToPlayOpenAnim = true;
        }
    }

    protected override void PreInit()
    {
        UIParent = Pool.UI.NotificationParent.transform;
    }

    protected override void OnInit()
    {
        base.OnInit();

        if (NeedToPlayOpenAnim)
        {
            PlayAnimation(true);
        }
    }

    public virtual void PlayAnimation(bool ToOpen)
    {
    }

    /// <summary>
    /// A forced hide raises OnClose and destroys at once; otherwise it only marks hiding and leaves
    /// the subclass's PlayAnimation(false) to finish.
    /// </summary>
    public void Hide(bool force = false)
    {
        OnHide(force);
        if (force)
        {
            OnClosing();
            Destroy();
        }
        else
        {
            hiding = true;
            PlayAnimation(false);
        }
    }

    protected virtual void OnClosing()
    {
        if (OnClose != null)
        {
            OnClose(Data.Type);
        }
    }

    protected virtual void OnHide(bool force)
    {
    }

    /// <summary>
    /// A non-forced call is skipped when a hide is already under way, so Hide is not started twice.
    /// </summary>
    protected IEnumerator HideAfter(float duration, bool force = true)
    {
        yield return new WaitForSeconds(duration);
        if (force)
        {
            Hide(true);
        }
        else if (!hiding)
        {
            Hide();
        }
    }
}
