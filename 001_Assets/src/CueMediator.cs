/*
 * Loads a cue texture by id through the shared asset pool and puts it on the material of the child
 * "Cue" object's renderer, then runs the caller's callback. A load that returns null falls back to
 * the default cue texture.
 */
using Assets.Scripts.Pool;
using UnityEngine;

public class CueMediator : BaseMediator
{
    [SerializeField]
    private Texture2D defaultTexture;
    public GameObject CueShape;
    private string DefaultCueTexture = "cue_ghost";
    private string currentTextureId = string.Empty;
    private System.Action _onTextureSetted;

	protected override void OnInit()
	{
		base.OnInit();
        CueShape = GetChildGameObject("Cue");
	}

    /// <summary>
    /// The same id again does not reload; it stores and calls the given callback at once.
    /// </summary>
    public void SetCueTexture(string textureID, System.Action onTextureSettedAction)
    {
        if (currentTextureId == textureID)
        {
            _onTextureSetted = onTextureSettedAction;
            _onTextureSetted();
            return;
        }

        // The id is recorded before the load finishes, so a repeat call with the same id while
        // loading runs its callback at once, before the texture is on the material.
        currentTextureId = textureID;
        _onTextureSetted = onTextureSettedAction;
        Pool.Assets.GetTexture(textureID, "prefabs/cues/textures/", OnTextureLoaded);
    }

    private void OnTextureLoaded(Texture tex)
    {

        // A null texture requests the default id instead, and this same handler runs again for
        // that result.
        if (tex == null)
        {
            Pool.Assets.GetTexture(DefaultCueTexture, "prefabs/cues/textures/", OnTextureLoaded);
            return;
        }
        CueShape.GetComponent<Renderer>().material.mainTexture = tex;
        _onTextureSetted();
    }
}
