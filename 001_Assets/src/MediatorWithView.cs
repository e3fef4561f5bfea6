/*
 * Mediator base that exposes its UI's view component of type T, fetched on first use and then
 * cached, along with the shared observer.
 */
using Assets.Scripts.Pool;
using Assets.Scripts.Common.View.Mediators;

using UnityEngine;

public class MediatorWithView<T> : BaseMediator
    where T : Assets.Scripts.Common.View.Mediators.View
{
    private T view;
    public T View
    {
        get { return view ?? (view = this.UI.GetComponent<T>()); }
    }

    public IGlobalObserver Observer
    {
        get
        {
            return Pool.Observer;
        }
    }
}
