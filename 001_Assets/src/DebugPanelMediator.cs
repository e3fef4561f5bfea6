using UnityEngine;
using UnityEngine.UI;
using Drarorel.SDK.Runtime;

public class DebugPanelMediator : BaseMediator
{
    private Text FPSText;

    private int m_frameCounter = 0;
    private float m_timeCounter = 0.0f;
    private float m_lastFramerate = 0.0f;
    public float m_refreshTime = 0.5f;

    private void SetListeners()
    {
        AttachButtonListener("ButtonReset", Reset);
    }

    /// <summary>
    /// Resumes the application: the SDK's pause manager takes the resume the engine would send it.
    /// </summary>
    private void Reset()
    {
        PauseManager.Init().SendMessage("OnApplicationPause", false);
    }

    protected override void OnInit()
    {
        FPSText = GetTextField("FPSTextField");
        SetListeners();

        base.OnInit();
    }

    void Update()
    {
        // Counts frames for m_refreshTime seconds, then shows the average. For example, 30 frames
        // over 0.5 s shows 60.
        if (m_timeCounter < m_refreshTime)
        {
            m_timeCounter += Time.deltaTime;
            m_frameCounter++;
        }
        else
        {
            //This code will break if you set your m_refreshTime to 0, which makes no sense.
            m_lastFramerate = (float)m_frameCounter / m_timeCounter;
            m_frameCounter = 0;
            m_timeCounter = 0.0f;
            FPSText.text = ((int)m_lastFramerate).ToString();
        }
    }

    protected override void PreInit()
    {
        // Places the panel under the special pop-up parent before initialization runs.
        UIParent = Assets.Scripts.Pool.Pool.UI.SpecialPopUpParent.transform;
    }
}
