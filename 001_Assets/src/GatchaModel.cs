/*
 * Holds a spin count and a prize; Roll only notifies OnRollsChange subscribers and changes neither
 * value.
 */
using System;
using Drarorel.Multiplayer;

public class GatchaModel
{
	private int _spins;


	public Money Prize{ get; set; }


	public int Spins{ 
		get { 
			return _spins;
		}
		set {
			_spins = value;
		}
	}

	public event Action OnRollsChange;

	public GatchaModel ()
	{
		
	}

	public void Roll()
	{
		if(OnRollsChange != null)
			OnRollsChange();
	}
}
