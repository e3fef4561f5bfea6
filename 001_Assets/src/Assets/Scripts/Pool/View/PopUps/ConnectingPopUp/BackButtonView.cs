/*
 * Empty marker component used to find the back button by type.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Pool.View.PopUps.ConnectingPopUp
{
    internal class BackButtonView : MonoBehaviour
    {
    }
}
