/*
 * Drives one item on a 3D fortune wheel. It places the item on a circle, shows the skin child
 * matching its icon id, loads its icon texture, shows its amount text and plays its hit
 * animations. Text, IconId and SetPosition only store values until initialization; OnInit builds
 * the skin table and then applies them.
 */
using System;
using System.Collections.Generic;
using Pool = Assets.Scripts.Pool.Pool;
using UnityEngine;
using UnityEngine.UI;

public class FortuneWheel3DItemMediator : BaseMediator
{
    Animator anim;
    float angle, radius;
    Quaternion rotation;

    /// <summary>
    /// Ids must be keys of the skin table built in OnInit, or the skin swap throws.
    /// </summary>
    string iconId = WFItems.COINS2;
    string text;

    Text label;
    RawImage icon;

    Dictionary<String, GameObject> skins;
    public int index;

    Action<object> onAnimationCompleteCallBack;
    public string Text
    {
        get
        {
            return text;
        }
        set
        {
            text = value;
            UpdateText();
        }
    }
    public String IconId
    {
        get
        {
            return iconId;
        }
        // The skin is swapped only on a real change, so assigning the same id does nothing.
        set{
            var oldValue = iconId;
            iconId = value;
            if (oldValue != iconId)
                UpdateSkin(oldValue);
        }
    }

    [SerializeField]
    List<GameObject> Prefabs;

    public int PrefabIndex { get; set; }

    /// <summary>
    /// Hides the old skin and shows the new one, and requests the icon texture, which arrives
    /// through OnDownloadIconComplete.
    /// </summary>
    void UpdateSkin(String oldValue)
    {
        if (inited && iconId != null)
        {
            skins[oldValue].SetActive(false);
            Pool.Assets.GetIconTexture(iconId, OnDownloadIconComplete);
            skins[iconId].SetActive(true);
        }
    }

    /// <summary>
    /// No texture is applied while icon is null, for example before OnInit has looked it up.
    /// </summary>
    private void OnDownloadIconComplete(Texture texture)
    {
        if (icon == null)
            return;
        icon.gameObject.SetActive(true);
        icon.texture = texture;
    }
    void UpdateText()
    {
        if (inited)
        {
            label.text = text;
            label.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// PrefabIndex must be set before initialization and lie within Prefabs, since the chosen
    /// prefab is assigned before the base PreInit runs.
    /// </summary>
    protected override void PreInit()
    {
        Prefab = Prefabs[PrefabIndex];
        base.PreInit();
    }

    protected override void OnInit()
    {

        UI.name = gameObject.name;
        label = GetTextField("AmountOfCoins");
        icon = GetRawImage("ItemImage");

        skins = new Dictionary<string, GameObject>();
        skins.Add(WFItems.COINS1, GetChildGameObject(UI, "SlotCoin1"));
        skins.Add(WFItems.COINS2, GetChildGameObject(UI, "SlotCoin2"));
        skins.Add(WFItems.COINS3, GetChildGameObject(UI, "SlotCoin3"));
        skins.Add(WFItems.CASH1, GetChildGameObject(UI, "SlotUpgrade"));
        skins.Add(WFItems.STARS, GetChildGameObject(UI, "SlotItem"));

        // Applies a position stored by a SetPosition call made before initialization.
        SetPosition(radius, angle);

        // All skins, the label and the icon start hidden; UpdateText and UpdateSkin then show only
        // the current ones. With equal old and new ids, UpdateSkin hides and then reshows the same
        // skin.
        foreach (var key in skins)
        {
            key.Value.SetActive(false);
        }
        label.gameObject.SetActive(false);
        icon.gameObject.SetActive(false);
        UpdateText();
        UpdateSkin(iconId);
        anim = this.GetComponentFromChildWithName<Animator>("FortuneWheel3DItemAnim");
    }

    /// <summary>
    /// Places the item at (r cos a, r sin a) in the x/z plane and sets its yaw to 90 minus the
    /// angle in degrees (57.29578 per radian), keeping the x and z rotation. Example: angle 0 gives
    /// x = radius, z = 0, yaw 90; angle π/2 gives z = radius, yaw 0.
    /// </summary>
    public void SetPosition(float radius, float angleRad)
    {
        if (inited)
        {
            SetXTo(UI, (float)(radius * Math.Cos(angleRad)));
            SetZTo(UI, (float)(radius * Math.Sin(angleRad)));
            Quaternion q = Quaternion.identity;
            q.eulerAngles = UI.transform.localRotation.eulerAngles;
            rotation = new Quaternion();
            rotation.eulerAngles = new Vector3(q.eulerAngles.x, (float)(90 - 57.29578f * angleRad), q.eulerAngles.z);
            UI.transform.localRotation = rotation;
        }
        // Stored even before initialization so OnInit can apply them.
        this.radius = radius;
        this.angle = angleRad;
    }
    /// <summary>
    /// Both animations restart from the default state; the Back flag picks forward or reverse play
    /// for the Hit trigger.
    /// </summary>
    public void PlaySelectedAnimation()
    {
        anim.enabled = true;
        anim.Play("New State");
        anim.SetBool("Back", false);
        anim.SetTrigger("Hit");
    }
    public void PlayRevertAnimation()
    {
        anim.enabled = true;
        anim.Play("New State");
        anim.SetBool("Back", true);
        anim.SetTrigger("Hit");
    }
    /// <summary>
    /// Writes only the label; the Text property and the label's visibility are left as they are.
    /// </summary>
    public void SetValue(int value)
    {
        label.text = value.ToString();
    }
}
