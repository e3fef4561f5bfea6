/*
 * Fills cue UI panels with the cue's name, a star-level background and logo, stat texts and
 * sliders, and a mastery slider. The cue picture is made by posing a 3D cue model, rendering it
 * with a dedicated camera and copying the RenderTexture into a sprite. Picture requests go into a
 * FIFO queue and only the head is rendered at a time. The model signals readiness through a
 * callback, then the sprite is cached per cue key and rotation, applied, and the next entry is
 * started. While an entry waits, its Image is hidden and a loading prefab sits at its position.
 * OnInit must have run first so that the camera and the cue model exist.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Drarorel;
using UnityEngine.UI;
using Drarorel.ClientSDK.Localization;

public class CuesMediator : BaseMediator
{
    /// <summary>
    /// Basic covers Gfx and Stats, All also adds Mastery, and Mastery alone only sets the mastery
    /// slider.
    /// </summary>
    public enum ViewScope
    {
        Gfx,
        Stats,
        Mastery,
        Basic,
        All
    };

    const string LAYER_NAME_BASE = "CueLayer";

    [SerializeField]
    private GameObject CuePrefab;
    [SerializeField]
    private GameObject LoadingPrefab;
    /// <summary>
    /// Indexed by star level minus one, like the logo lists, so star 1 uses element 0.
    /// </summary>
    [SerializeField]
    private List<GameObject> CuesBackgrounds;
    [SerializeField]
    private List<Sprite> LogoSprites;
    [SerializeField]
    private List<Sprite> RewardLogoSprites;

    private GameObject CueParent;
    private Camera RenderCamera;
    private CueMediator CueGeom;

    public bool useRendered = false;
    
    /// <summary>
    /// Each value is a separate camera angle, and each one is cached as its own sprite per cue.
    /// </summary>
    public enum TextureRoration
    {
        Horisontal,
        Rotated45,
        Vertical
    }
    private int index = 0;
    /// <summary>
    /// Row width used by XY to turn 2D coordinates into a flat index.
    /// </summary>
    private int desiredSize = 0;

    /// <summary>
    /// Cache of baked sprites, keyed by cue key and then by rotation. Nothing here removes entries.
    /// </summary>
    Dictionary<string, Dictionary<TextureRoration, Sprite>> _idToTexture = new Dictionary<string, Dictionary<TextureRoration, Sprite>>();
    /// <summary>
    /// The head entry is the one being rendered. It is dequeued only in ApplyBakedTexture.
    /// </summary>
    Queue<TextureForShow> _texturesForLoad = new Queue<TextureForShow>();
    /// <summary>
    /// Maps each waiting Image's GameObject to its loading prefab instance, so each image gets at
    /// most one loading prefab.
    /// </summary>
    Dictionary<GameObject, GameObject> _preloaders = new Dictionary<GameObject, GameObject>();

    protected override void OnInit()
    {
        base.OnInit();
        RenderCamera = this.GetComponentFromChildWithName<Camera>("CameraCue");
        CueParent = GetChildGameObject("CuePlaceHolder");
        // The cue model is created once under "CuePlaceHolder" and reused for every picture. It is
        // given the "Cue" layer through RenderLayer.
        CueGeom = InstantiateChild(CuePrefab, CueParent.transform).GetComponent<CueMediator>();
        CueGeom.RenderLayer = LayerMask.NameToLayer("Cue");
    }

    public void SetCueRewardLogo(GameObject parent, int star)
    {
        Image imageLogo = this.GetComponentFromChildWithName<Image>("ImageCue", parent);
        // Star 3 reads RewardLogoSprites[2]. A star level of 0 or one above the list size throws
        // an out-of-range exception.
        imageLogo.sprite = RewardLogoSprites[star - 1];
    }

    public void SetStageCueRewardLogo(GameObject parent, int star)
    {
        Image imageLogo = this.GetComponentFromChildWithName<Image>("ImageCuemanufacturer", parent);
        imageLogo.sprite = LogoSprites[star - 1];
    }

    /// <summary>
    /// Without a scope argument the call uses Basic, which sets the graphics, name and stats but
    /// leaves the mastery slider unchanged.
    /// </summary>
    public void SetCueView(GameObject parent, Drarorel.Multiplayer.Products.Cue cue, TextureRoration rotation, ViewScope scope = ViewScope.Basic)
    {
        if (scope == ViewScope.Gfx || scope == ViewScope.Basic || scope == ViewScope.All)
        {
            SetCueViewGfxAndName(parent, cue, rotation);
        }
        if (scope == ViewScope.Stats || scope == ViewScope.Basic || scope == ViewScope.All)
        {
            SetCueStats(parent, cue);
        }
        if (scope == ViewScope.Mastery || scope == ViewScope.All)
        {
            SetCueMastery(parent, cue); 
        }
    }

    private void SetCueViewGfxAndName(GameObject parent, Drarorel.Multiplayer.Products.Cue cue, TextureRoration rotation)
    {
        SetCueTexture(this.GetComponentFromChildWithName<Image>("CueView", parent), cue.Key, rotation);
        SetCueBackground(this.GetComponentFromChildWithName<Transform>("ContentsParentCueBack", parent), cue.StarLevel);
        SetCueLogo(this.GetComponentFromChildWithName<RawImage>("CueManufacturer", parent), cue.StarLevel);
        this.GetComponentFromChildWithName<Text>("TextCueName", parent).text = cue.Name;
    }

    private void SetCueStats(GameObject parent, Drarorel.Multiplayer.Products.Cue cue)
    {

        LocalizableText textPower = this.GetComponentFromChildWithName<LocalizableText>("TextPower", parent);
        // Each text gets token "0" set to the real value with two decimals; for example, 1.5
        // becomes "1.50".
        textPower.SetLocalTokenValues(new Dictionary<string, string>() { { "0", cue.RealSpeed.ToString("0.00")} });
        LocalizableText textSpin = this.GetComponentFromChildWithName<LocalizableText>("TextSpin", parent);
        textSpin.SetLocalTokenValues(new Dictionary<string, string>() { { "0", cue.RealSpin.ToString("0.00")} });
        LocalizableText textScoreboost = this.GetComponentFromChildWithName<LocalizableText>("TextScoreboost", parent);
        textScoreboost.SetLocalTokenValues(new Dictionary<string, string>() { { "0", cue.RealBoost.ToString("0.00")} });

        Slider sliderPower = this.GetComponentFromChildWithName<Slider>("SliderPower", parent);
        // Sliders use the raw stat on a 0–100 scale, so a Speed of 75 gives 0.75.
        sliderPower.value = (float) cue.Speed / (float) 100;
        Slider sliderSpin = this.GetComponentFromChildWithName<Slider>("SliderSpin", parent);
        sliderSpin.value = (float) cue.Spin / (float) 100;
        Slider sliderScoreboost = this.GetComponentFromChildWithName<Slider>("SliderScoreboost", parent);
        sliderScoreboost.value = (float) cue.Boost / (float) 100;

        //max values
        this.GetComponentFromChildWithName<Text>("TextMax", sliderPower.gameObject).gameObject.SetActive(cue.Speed == cue.SpeedMax);
        // The "TextMax" label under each slider shows only when that stat equals its maximum.
        this.GetComponentFromChildWithName<Text>("TextMax", sliderSpin.gameObject).gameObject.SetActive(cue.Spin == cue.SpinMax);
        this.GetComponentFromChildWithName<Text>("TextMax", sliderScoreboost.gameObject).gameObject.SetActive(cue.Boost == cue.BoostMax);
    }

    private void SetCueMastery(GameObject parent, Drarorel.Multiplayer.Products.Cue cue)
    {
        Slider sliderMastery = this.GetComponentFromChildWithName<Slider>("SliderCueLevel", parent);

        // Progress from the definition's base boost to its maximum. With base 10, max 20 and
        // current 15, (15 − 10) / (20 − 10) gives 0.5.
        float cueBoostMin = Assets.Scripts.Pool.Pool.Defs.Cues.GetItemById(cue.ID).Boost;
        float cueBoostMax = Assets.Scripts.Pool.Pool.Defs.Cues.GetItemById(cue.ID).BoostMax;
        float cueBoostCurr = cue.Boost;
        sliderMastery.value = (cueBoostCurr - cueBoostMin) / (cueBoostMax - cueBoostMin);
    }

    private void SetCueTexture(Image image, string CueId, TextureRoration rotation)
    {
        RectTransform rectImage = image.GetComponent<RectTransform>();
        // When the anchors meet at a point, rect.width equals the set width, and the height
        // becomes half of it; for example, 200 wide gives 200×100.
        if (rectImage.anchorMin.x == rectImage.anchorMax.x && rectImage.anchorMin.y == rectImage.anchorMax.y)
            rectImage.sizeDelta = new Vector2(rectImage.rect.width, rectImage.rect.width / 2);
        // The image stays hidden until ApplyBakedTexture assigns the sprite and shows it again.
        image.gameObject.SetActive(false);

        TextureForShow tfs = new TextureForShow()
        {
            image = image, 
            CueId = CueId,
            rotation = rotation
        };

        _texturesForLoad.Enqueue(tfs);
        Debug.Log("LENGTH +1 = " + _texturesForLoad.Count);
        // A count of 1 after enqueuing means nothing was in progress, so rendering starts now.
        // Otherwise TryNext picks this entry up after the ones ahead of it finish.
        if (_texturesForLoad.Count == 1)
        {
            RenderToTexture(tfs);
        }
    }

    private void SetCueBackground(Transform parent, int star)
    {
       InstantiateChild(CuesBackgrounds[star-1], parent);
    }

    private void SetCueLogo(RawImage image, int star)
    {
        image.texture = LogoSprites[star - 1].texture;
    }

    private void RenderToTexture(TextureForShow queueItem)
    {
        // On a cache hit, or when the Image has been destroyed (Unity's null check), the entry
        // skips rendering and goes straight to ApplyBakedTexture, which dequeues it.
        Sprite s = TryToGetFromCache(queueItem);

        if (queueItem.image != null && s == null)
        {
            if (!_preloaders.ContainsKey(queueItem.image.gameObject))
            {
                RectTransform rectImage = queueItem.image.GetComponent<RectTransform>();
                GameObject preloader = InstantiateChild(LoadingPrefab, rectImage.parent);
                SetXTo(preloader, rectImage.localPosition.x);
                SetYTo(preloader, rectImage.localPosition.y);
                _preloaders.Add(queueItem.image.gameObject, preloader);
            }
            ApplyRotationToCamera(RenderCamera, queueItem.rotation);
            // Rendering continues only when the cue model calls OnTextureReadyForBake.
            CueGeom.SetCueTexture(queueItem.CueId, OnTextureReadyForBake);
        }
        else
        {
            ApplyBakedTexture(queueItem);
        }
    }

    void ApplyBakedTexture(TextureForShow item)
    {
        // Assumes item is the head of the queue, which holds for both callers.
        _texturesForLoad.Dequeue();
        if (item.image != null)
        {
            Sprite s = TryToGetFromCache(item);
            item.image.sprite = s;

            // Resets the tint to opaque white so the baked sprite shows with its own colours.
            item.image.color = new UnityEngine.Color(1, 1, 1, 1);
            item.image.gameObject.SetActive(true);
            if (_preloaders.ContainsKey(item.image.gameObject))
            {
                UnityEngine.Object.Destroy(_preloaders[item.image.gameObject]);
                _preloaders.Remove(item.image.gameObject);
            }
        }

        // A run of cached entries chains TryNext, RenderToTexture and ApplyBakedTexture on one
        // call stack, which gets deeper with each cached entry.
        TryNext();
    }
 
    void OnTextureReadyForBake()
    {
        // The camera is rendered by hand. ReadPixels reads from RenderTexture.active, so the
        // target is made active for the copy and cleared afterwards.
        RenderCamera.Render();
        RenderTexture rt = RenderCamera.targetTexture;
        Texture2D texture = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
        RenderTexture.active = rt;
        texture.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        texture.Apply();
        RenderTexture.active = null;
        // The entry that started this render is still the head, because only ApplyBakedTexture
        // dequeues.
        TextureForShow item = _texturesForLoad.Peek();
        // The sprite covers the whole texture and has a centred pivot.
        Sprite s = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        AddToCache(item, s);
        ApplyBakedTexture(item);
    }

    /// <summary>
    /// Drops head entries whose Image has been destroyed and starts rendering the first live one.
    /// </summary>
    void TryNext()
    {
        while (_texturesForLoad.Count > 0)
        {
            TextureForShow next = _texturesForLoad.Peek();
            if (next.image == null)
            {
                _texturesForLoad.Dequeue();
                Debug.Log("LENGTH -1 = " + _texturesForLoad.Count);
                continue;
            }
            else
            {
                RenderToTexture(next);
                return;
            }
        }
        // Reached only after the queue has drained, and then the preloader map starts fresh.
        if (_texturesForLoad.Count == 0)
        {
            _preloaders = new Dictionary<GameObject, GameObject>();
        }
    }

    /// <summary>
    /// Row-major index: with desiredSize 4, (1, 2) gives 1 + 2 × 4 = 9.
    /// </summary>
    int XY(int x, int y)
    {
        return x + y * desiredSize;
    }

    /// <summary>
    /// An X angle of 90 points the camera straight down, and the Y angle sets the cue's direction
    /// in the picture. A value not listed leaves the camera as it was.
    /// </summary>
    void ApplyRotationToCamera(Camera camera, TextureRoration rotation)
    {
        switch (rotation)
        {
            case TextureRoration.Horisontal:
                camera.transform.rotation = Quaternion.Euler(90, -90, -0.0f);
                break;
            case TextureRoration.Rotated45:
                camera.transform.rotation = Quaternion.Euler(90, (115), -0.0f);
                break;
            case TextureRoration.Vertical:
                camera.transform.rotation = Quaternion.Euler(90, 180, -0.0f);
                break;
        }
    }

    Sprite TryToGetFromCache(TextureForShow item)
    {
        // Two-level lookup that returns null if either the cue key or the rotation is missing.
        if (!_idToTexture.ContainsKey(item.CueId))
            return null;
        if (!_idToTexture[item.CueId].ContainsKey(item.rotation))
            return null;
        return _idToTexture[item.CueId][item.rotation];
    }

    void AddToCache(TextureForShow item, Sprite s)
    {
        if (_idToTexture.ContainsKey(item.CueId))
        {
            if(_idToTexture[item.CueId].ContainsKey(item.rotation))
            {
                // If a sprite is already stored for this key and rotation, the error is logged and
                // the first sprite is kept.
                Debug.LogError("Should not be rendered");
            }
            else 
            {
                _idToTexture[item.CueId].Add(item.rotation, s);
            }
        }
        else
        {
            // The first sprite for a cue key creates that key's inner dictionary.
            _idToTexture.Add(item.CueId, new Dictionary<TextureRoration, Sprite>()
                {
                    {item.rotation, s}
                });
        }
    }
}

/// <summary>
/// A queue entry for one picture request. Its image may be destroyed before the entry reaches the
/// head.
/// </summary>
class TextureForShow
{
    public Image image;
    public string CueId;
    public CuesMediator.TextureRoration rotation;
}
