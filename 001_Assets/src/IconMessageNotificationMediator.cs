/*
 * Extends the message notification with an icon picked by the data's Icon value. It hides the
 * icon's particle effect before the closing animation runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class IconMessageNotificationMediator : MessageNotificationMediator 
{
#region privateMembers
    IconMessageNotificationData _data;

    [SerializeField]
    List<GameObject> MessageIconsObjects;

#endregion
    protected override void OnInit()
    {
        base.OnInit();
        _data = (IconMessageNotificationData)Data;
                
        // Casting Icon to int indexes the serialized list, so MessageIconsObjects must follow the
        // enum order, from Info at 0 to FoulPocketedCue at 7.
        InstantiateChild(MessageIconsObjects[(int)_data.Icon], _iconGroup.transform);
        PlayAnimation(true);
    }

    public override void PlayAnimation(bool ToOpen)
    {
        if (ToOpen == false)
        {
            HideIconParticle();
        }
        base.PlayAnimation(ToOpen);
    }


    void HideIconParticle()
    {
        var ParticleChild = _iconGroup.GetComponentInChildren<ParticleSystem>();
        if (ParticleChild != null)
        {
            ParticleChild.gameObject.SetActive(false);
        }
    }
}
