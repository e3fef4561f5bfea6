/*
 * Sound group for card rewards that builds two effects; each effect path is the base path with the
 * effect name appended directly.
 */
using UnityEngine;

public class FourCardRewardSfxGroup : SfxBaseGroup 
{
    public SoundEffect CardsShuffled;
    public SoundEffect CardTurned;

    public FourCardRewardSfxGroup(string path) : base(path)
    {
        CardsShuffled = new SoundEffect(this._path + "CardsShuffled", "CardsShuffled", 1f);
        CardTurned = new SoundEffect(this._path + "CardTurned", "CardTurned", 1f);
    }
}
