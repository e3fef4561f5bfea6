/*
 * Polls input every frame once Start registers it. On the Windows player, Escape closes the top
 * modal pop-up if one is open and otherwise fires a BackButtonPressedEvent.
 */
using UnityEngine;
using Assets.Scripts.Pool.Events;
using Pool = Assets.Scripts.Pool.Pool;

public class ButtonMonitor : MonoBehaviour
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public ButtonMonitor()
    {
    }
    
    public void Start()
    {
        Pool.Controller.FrameUpdateController.EveryFrame(UpdateInput);
    }
    
    private void UpdateInput()
    {
        bool isDesktop = false; //deprecated

        // isDesktop is always false, so only the platform check enables the handling.
        if (isDesktop || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (Pool.UI.IsModalPopUpActive())
                {
                    Pool.UI.CloseTopModalPopUp();
                }
                else
                {
                    Pool.Observer.FireEvent(new BackButtonPressedEvent());
                }
            }
        }
    }
}
