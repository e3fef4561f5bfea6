using UnityEngine;

/// <summary>
/// An in-match menu; a touch outside its rectangle closes it.
/// </summary>
public interface IMatchMenuMediator
{
    RectTransform BoundingRectangle();
}
