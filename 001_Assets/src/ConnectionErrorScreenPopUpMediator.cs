/*
 * Shows a loading text for ten seconds, then replaces it with a check-connection message and a
 * retry button; pressing retry restarts the same cycle.
 */
using Drarorel.SDK;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class ConnectionErrorScreenPopUpMediator : BaseMediator
{
    private Button retryButton;

    private GameObject loadingText;
    private GameObject checkConnectionText;

    public ConnectionErrorScreenPopUpMediator()
    {

    }

    protected override void OnInit()
    {
        base.OnInit();

        retryButton = GetComponentFromChildWithName<Button>("ButtonRetry");
        loadingText = GetChildGameObject("TextLoading");
        checkConnectionText = GetChildGameObject("TextCheckConnection");

        // Starts the first wait as soon as the pop-up opens.
        HandleRetry();

        AttachButtonListener("ButtonRetry", HandleRetry);
    }

    private void HandleRetry()
    {
        loadingText.SetActive(true);
        checkConnectionText.SetActive(false);
        // The button stays hidden for the whole wait, so a second retry cannot start while one is
        // pending.
        retryButton.gameObject.SetActive(false);
        WaitFor(10f, () =>
        {
            loadingText.SetActive(false);
            checkConnectionText.SetActive(true);
            retryButton.gameObject.SetActive(true);
        });
    }
}
