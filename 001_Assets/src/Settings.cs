/*
 * Holds client settings, with defaults in the fields. Only the sound flag is persisted: the
 * SoundOn property writes it to local settings and fires a change event on each set.
 * InitValuesFromLocalStore loads the stored flag.
 */
using System.Xml.Serialization;

using Drarorel;
using Drarorel.Context;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Content;
using Drarorel.Multiplayer.Client;
using Drarorel.Net;
using Drarorel.Multiplayer.Client.Definitions;
using Drarorel.Multiplayer.Products;

public class Settings
{
	public string AvatarDefsPath = "Assets/Resources/avatarDefs.txt";
	public string CutomAvatarPath = "custom_avatar";
	
	/// <summary>
	/// Backing field for SoundOn
	/// </summary>
    private bool soundOn = true;

    public float BreakshotAmplifier = 1.5f;
	public float LobbyExitAllowedTime = 5f;
	public float MaxTurnTime = 60f;
	public float AimSendDelay = 1f;
    public long FreeCoinRechargeSeconds = 14400; // 4h
	public float SafetySyncTimeout = 30f;
	public float CueBallPlaceSendDelay = 2f;

    public int CustomChatMaxLength = 160;

    public bool SoundOn
    {
        get
        {
            return this.soundOn;
        }
        set
        {
            this.soundOn = value;
            // Stored under section settings, key soundOn, the same pair that
            // InitValuesFromLocalStore reads.
            ContextContainer.LocalSettings.Add("settings","soundOn",this.soundOn);

            // Fires on every set, even when the value is unchanged.
            Assets.Scripts.Pool.Pool.Observer.FireEvent<SettingsChangedEvent>(new SettingsChangedEvent());
        }
    }

    public int CashExchangeRate = 1000;

    public bool DebugMode = false;

    public int LoginCoinsBonus = 0;
	
	public void InitValuesFromLocalStore()
	{
		// Assigns through the property, so loading also writes the value back and fires
		// SettingsChangedEvent. True is used when nothing is stored.
		this.SoundOn = ContextContainer.LocalSettings.GetBoolean("settings","soundOn", true);
	}
}
