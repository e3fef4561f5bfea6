using System;

/// <summary>
/// The game-wide event bus: typed event listeners and the game exception channel.
/// </summary>
public interface IGlobalObserver
{
    void Reset();
    void AddListener<T>(Action<T> a);
    void RemoveListener<T>(Action<T> a);
    void FireEvent<T>(T e);
    event Action<ExceptionEventBase> OnGameException;
    void ThrowException(ExceptionEventBase error);
}
