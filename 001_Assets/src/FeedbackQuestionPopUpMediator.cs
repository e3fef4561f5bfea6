/*
 * Yes/no feedback question pop-up. OnInit wires the view's two buttons, and each click fires its
 * own observer event. Neither handler destroys the pop-up.
 */
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool.Events.UI;
using UnityEngine.UI;

public class FeedbackQuestionPopUpMediator : MediatorWithView<FeedbackQuestionPopUpView>
{
    protected override void OnInit()
    {
        base.OnInit();
        AttachButtonListener(View.YesButton.gameObject, OnYesButtonClick);
        AttachButtonListener(View.NoButton.gameObject, OnNoButtonClick);
    }

    private void OnYesButtonClick()
    {
        Assets.Scripts.Pool.Pool.Observer.FireEvent<FeedbackYesButtonPressedEvent>(new FeedbackYesButtonPressedEvent());
    }

    private void OnNoButtonClick()
    {
        Assets.Scripts.Pool.Pool.Observer.FireEvent<FeedbackNoButtonPressedEvent>(new FeedbackNoButtonPressedEvent());
    }
}

/// <summary>
/// Holds the two buttons that FeedbackQuestionPopUpMediator wires in OnInit.
/// </summary>
public class FeedbackQuestionPopUpView : View
{
    public Button YesButton;
    public Button NoButton;
}
