using UnityEngine;

/// <summary>
/// A fixed set of panels reused over a longer list of elements as a scroll view moves.
/// </summary>
public interface IPanelPool
{
    GameObject GetPanel(int index);
    int GetPanelIndex(GameObject panel);
    int PanelCount();
    bool MoveBackward();
    bool MoveForward();
}
