/*
 * Holds one wheel prize. Text falls back to the amount as a string when no text is set, so Amount
 * 250 shows 250, while Amount 0 returns the unset text.
 */
using System;
using Drarorel.Multiplayer;

class ItemsPrize
{
    private String _text;
    public string Id;
    public int Amount;

    public CurrencyType Type { get; set; }
    
    public string Text
    {
        get
        {
            if (string.IsNullOrEmpty(_text) && Amount > 0)
                return Amount.ToString();
            return _text;
        }
        set
        {
            _text = value;
        }
    }
}
