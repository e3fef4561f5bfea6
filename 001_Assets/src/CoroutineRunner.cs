/*
 * A scene component that exposes itself through a static Instance, so other code can start and
 * stop coroutines on it.
 */
using System.Collections;
using UnityEngine;

public class CoroutineRunner : MonoBehaviour
{
	private static CoroutineRunner instance;

	// Use this for initialization
	void Awake()
	{
		// The last instance to wake replaces any earlier one; before any Awake, Instance is null.
		instance = this;
	}

	public Coroutine RunCoroutine(IEnumerator coroutine)
	{
		return StartCoroutine(coroutine);
	}

	public void CancelCoroutine(Coroutine coroutine)
	{
		StopCoroutine(coroutine);
	}

    public static CoroutineRunner Instance { get { return instance; } }
}
