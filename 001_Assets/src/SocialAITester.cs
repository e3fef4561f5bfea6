/*
 * Test component that listens for chat message events on the pool observer from Start until
 * OnDestroy. When a flag is ticked, it calls a method chosen by name.
 */
using UnityEngine;
using Drarorel.Utilities;
using Drarorel.ClientSDK.Core.Tweener;
using Drarorel.Multiplayer.Channels;
using Drarorel.Runtime.Services;
using Drarorel.Runtime;
using Drarorel.Collections;
using Drarorel.Multiplayer;
using Drarorel.Context;
using Drarorel.Context.Game;
using Drarorel.Multiplayer.Friends;
using Drarorel.Diagnostics;
using Drarorel.Serialization;
using Drarorel.Multiplayer.Users.Events;
using Drarorel.Multiplayer.Users;
using Pool = Assets.Scripts.Pool.Pool;

public class SocialAITester : MonoBehaviour
{
	public bool InvokeNow;
	public short MessageId = (byte)0x2;
	public string MethodToInvoke = "SendMessage";

	void Start()
	{
		Pool.Observer.AddListener<ChatMessageEvent>(PerceiveChatMessage);
	}

	// Update is called once per frame
	void Update ()
	{
		if(InvokeNow)
		{
			InvokeNow = false;
			// Looks the method up by its string name, so renaming SendMessage breaks the default
			// value.
			this.Invoke(MethodToInvoke,0);
		}
	}

	public void SendMessage()
	{
	}

	public void PerceiveChatMessage(ChatMessageEvent chatMessage)
	{
		if(chatMessage.FromOwner == false)
		{

		}
	}

	void OnDestroy()
	{
		// Removes the same handler that Start added.
		Pool.Observer.RemoveListener<ChatMessageEvent>(PerceiveChatMessage);
	}
}
