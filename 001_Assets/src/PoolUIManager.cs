using System;
using System.Collections.Generic;
using Assets.Scripts.Common.View.Mediators;
using UnityEngine;

/// <summary>
/// Adds game mediators and severity-ordered modal popup stacking to UIManager.
/// </summary>
public class PoolUIManager : UIManager
{
    private AvatarsManager avatarManager;
    private List<IModalPopUp> modalPopUps;
    private List<IPopUpMediator> popUps;

    public PoolUIManager()
    {
        modalPopUps = new List<IModalPopUp>();
        popUps = new List<IPopUpMediator>();
        // Subscribed before any other listener, so a closed popup has left the list when the
        // others ask for TopPopUp.
        Closed += (Type type) =>
        {
            int index = popUps.FindLastIndex(p => p.GetType() == type);
            if (index >= 0) popUps.RemoveAt(index);
        };
    }

    /// <summary>
    /// The latest opened menu popup that is still open, or null.
    /// </summary>
    public IPopUpMediator TopPopUp
    {
        get { return popUps.Count > 0 ? popUps[popUps.Count - 1] : null; }
    }

    public AvatarsManager Avatars
    {
        get
        {
            if (avatarManager == null)
            {
                avatarManager = new AvatarsManager();
            }

            return avatarManager;
        }
    }

    public GameObject AvatarParent { get; set; }

    /// <summary>
    /// Shows or hides the avatars' layer, AvatarParent.
    /// </summary>
    public bool IsVisibleAvatarIcons
    {
        get { return AvatarParent != null && AvatarParent.activeSelf; }
        set { if (AvatarParent != null) AvatarParent.SetActive(value); }
    }

    public AvatarView OwnerAvatar { get; set; }

    public ClubMediator Club { get; set; }

    public SafeMediator Safe { get; set; }

    public RailsMediator Rails { get; set; }

    public TableMediator Table { get; set; }

    public void Reset()
    {
        // Tears down the mediators but keeps the references, so a second call destroys them again.
        if (Club != null) Club.Destroy();
        if (Safe != null) Safe.Destroy();
        if (Rails != null) Rails.Destroy();
        if (Table != null) Table.Destroy();
    }

    private void ShowNextModalDialog()
    {
        // sort modal popups by severity
        modalPopUps.Sort((IModalPopUp a, IModalPopUp b) => { return a.Severity.CompareTo(b.Severity); });

        // only enable top most popup.
        for (int i = 0; i < modalPopUps.Count; ++i)
        {
            var isTop = (i == modalPopUps.Count - 1);
            modalPopUps[i].SetEnable(isTop);
        }
    }

    public override T CreatePopUp<T>()
    {
        var shownPopUp = base.CreatePopUp<T>();
        if (shownPopUp is IPopUpMediator)
        {
            popUps.Add(shownPopUp as IPopUpMediator);
        }
        if (shownPopUp is IModalPopUp)
        {
            // When a modal popup closes, it removes itself and the next one is enabled.
            shownPopUp.Closed += (Type type) =>
            {
                modalPopUps.Remove(shownPopUp as IModalPopUp);
                ShowNextModalDialog();
            };
            modalPopUps.Add(shownPopUp as IModalPopUp);
            ShowNextModalDialog();
        }

        // Raises every modal to the end of its sibling list, so modals draw above any popup that
        // was just created.
        foreach (IModalPopUp popUp in modalPopUps)
        {
            BaseMediator mediator = popUp as BaseMediator;
            if (mediator != null)
            {
                mediator.UI.transform.SetAsLastSibling();
            }
        }

        return shownPopUp;
    }

    /// <summary>
    /// The active mediator of this type in the scene; with none, a new one as a GUI, or null when
    /// create is false.
    /// </summary>
    public T GetInstance<T>(bool create = true) where T : BaseMediator
    {
        T found = UnityEngine.Object.FindObjectOfType<T>();
        return found != null || !create ? found : CreateUI<T>();
    }

    /// <summary>
    /// Returns if a modal popup is active.
    /// </summary>
    public bool IsModalPopUpActive()
    {
        return modalPopUps.Count > 0;
    }

    /// <summary>
    /// Closes the top modal popup and executes the default action.
    /// Shows the next modal popup if available.
    /// </summary>
    public void CloseTopModalPopUp()
    {
        // With no modal open, the call does nothing.
        if (!IsModalPopUpActive())
        {
            return;
        }
        modalPopUps[modalPopUps.Count - 1].CloseWithDefaultAction();
        // This reorders even if the close handler already ran and removed the popup.
        ShowNextModalDialog();
    }
}
