/*
 * Waiting screen before a match: it shows the pre-match GUI, records when a room has been joined,
 * updates the opponent once the handshake is done, and on disconnect closes the connecting popup
 * and returns to the game menu. ReturnToGameMenu handles three cases: leaving quietly, a return
 * forced by the server, and a full return.
 */
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.Platform.Room;
using Assets.Scripts.Pool.Events.Room;
using UnityEngine;

public class PreMatchState : AbstractViewState
{
	private PreMatchGuiMediator gui;

	private bool isRoomJoined;

	public bool IsRoomJoined
	{
		get
		{
			return isRoomJoined;
		}
	}

	public override void In()
	{
		// Reset on each entry, so an earlier visit never counts as a joined room.
		isRoomJoined = false;
		gui = Pool.UI.CreateViewByID<PreMatchGuiMediator>();
		Pool.Observer.AddListener<MatchHandshakeDoneEvent>(HandleHandshakeDone);
		Pool.Observer.AddListener<RoomJoinedEvent>(HandleRoomJoined);
		Pool.Observer.AddListener<MatchDisconnectedEvent>(HandleMatchDisconnected);
		Screen.sleepTimeout = -1;
	}

	public override void Out()
	{
		Pool.Observer.RemoveListener<MatchHandshakeDoneEvent>(HandleHandshakeDone);
		Pool.Observer.RemoveListener<RoomJoinedEvent>(HandleRoomJoined);
		Pool.Observer.RemoveListener<MatchDisconnectedEvent>(HandleMatchDisconnected);
		gui.Destroy();
		base.Out();
	}

	private void HandleMatchDisconnected(MatchDisconnectedEvent e)
	{
		ConnectingPopUpMediator instance = Pool.UI.GetInstance<ConnectingPopUpMediator>(false);
		if (instance != null)
		{
			instance.Destroy();
		}
		ReturnToGameMenu();
	}

	private void HandleRoomJoined(RoomJoinedEvent e)
	{
		isRoomJoined = true;
	}

	private void HandleHandshakeDone(MatchHandshakeDoneEvent e)
	{
		gui.UpdateOpponent();
	}

	public void ReturnToGameMenu(bool forcedByServer = false, bool soft = false)
	{
		// A soft return only leaves the lobby, and only if no room was joined; it never changes
		// the state.
		if (soft)
		{
			if (!isRoomJoined)
			{
				Pool.Service.Platform.GameMsgProvider.LeaveLobby();
			}
			return;
		}
		// A return forced by the server refreshes the top bar and the GUI but stays in this state.
		if (forcedByServer)
		{
			Pool.UI.GetInstance<TopBarMediator>(false).UpdateValues();
			gui.ReturnFromClouds(false);
			return;
		}
		Pool.UI.ShowPopUp<PreMatchPopUpMediator>();
		Pool.UI.ShowState<GameMenuState>();
	}
}
