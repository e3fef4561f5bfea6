/*
 * Builds a rigged character from a PoolAvatar model and drives its Animator. UpdateAvatar stores
 * the model and, once OnInit has run, has a components provider load the parts.
 * OnAllComponentsLoaded then calls ApplyComponents, which destroys the previous parts,
 * instantiates one piece per shape type on its placeholder, swaps marker materials for the
 * provider's and rebinds skinned pieces to the reference mesh's bones. A model or emotion given
 * before init is stored and replayed by OnInit. Cue changes wait in coroutines for the cue child,
 * and owner views follow AvatarChangedEvent until DoDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Drarorel.Multiplayer.Users;
using UnityEngine;
using Drarorel.SDK.Utilities;
using Drarorel.Multiplayer.Products;
using Assets.Scripts.Pool;
using Drarorel.Diagnostics;

#pragma warning disable 0219

/// <summary>
/// Main controller of AvatarViews.
/// Handles Model->View process.
/// </summary>
public class AvatarView : BaseMediator {

    /// <summary>
    /// Marker substrings looked for inside shape material names; a substring test still matches
    /// instanced names that Unity suffixes with " (Instance)".
    /// </summary>
    const string CLOTH_MAT = "AvatarCloth";
    const string SKIN_MAT = "AvatarSkin";

    /// <summary>
    /// Counts of idle variants, each passed to Pool.Random.Next in OnInit to pick the Animator's
    /// idle blend values.
    /// </summary>
    const int MAX_ONLINE_IDLE_ANIMS = 2;
    const int MAX_OFFLINE_IDLE_ANIMS = 1;

    private bool isOwner;

    public bool IsOwner {
        get { return isOwner; }
        set {
            // Only a true value subscribes; setting false later keeps the listener, which is
            // removed only in DoDestroy.
            if(value){
                Pool.Observer.AddListener<AvatarChangedEvent>(HandleUserAvatarChanged);
            }
            isOwner = value;
        }
    }

    private PoolAvatar model;

    private Dictionary<PoolAvatar.ShapeTypes, List<GameObject>> shapes;
    /// <summary>
    /// Face parts under the head that keep their mesh and only take a material, keyed as in
    /// AvatarViewDef.NonChangableShapesNames and rebuilt each time a HEAD piece is applied.
    /// </summary>
    private Dictionary<PoolAvatar.MaterialTypes, GameObject> shapesStatic;

    private SkinnedMeshRenderer skinRef;
    private Animator anim;

    private GameObject headPlaceholder;
    private GameObject earLPlaceHolder;
    private GameObject earRPlaceHolder;
    private GameObject hairPlaceHolder;
    private GameObject nosePlaceHolder;
    private GameObject mustachePlaceHolder;
    
    private Assets.Scripts.Pool.View.Avatar.IAvatarComponentsProvider componentsLoader;
    /// <summary>
    /// Allows one fallback reload per UpdateAvatar call; reset there and set in
    /// OnAllComponentsLoaded.
    /// </summary>
    private bool retried;
    
    private bool isOnline = true;
    public bool IsOnline{
        get { return isOnline; }
        set { isOnline = value;
            if(!IsOnline){
                UpdateOnLineStatus();    
            }else{
                // Going offline applies at once; going online is applied through WaitFor after a
                // random delay of up to 2 seconds, which staggers avatars switching together.
                WaitFor((float)Pool.Random.NextDouble() * 2f, UpdateOnLineStatus);
            }
        }
    }

    protected override void OnInit(){

        skinRef = UI.GetComponentInChildren<SkinnedMeshRenderer>();
        // The reference mesh draws nothing once emptied; only its bones are used, as targets when
        // ApplyComponents rebinds skinned parts.
        skinRef.sharedMesh = null;
        headPlaceholder = GetChildGameObject("Bip001 Head");
        anim = skinRef.transform.parent.gameObject.GetComponent<Animator>();
        
        // With MAX_ONLINE_IDLE_ANIMS at 2, OnlineType is 0.5 times the Next(2) draw: 0 for a draw
        // of 0, 0.5 for a draw of 1.
        anim.SetFloat("OnlineType", 0.5f * Pool.Random.Next(MAX_ONLINE_IDLE_ANIMS));
        anim.SetFloat("OfflineType", 1f * Pool.Random.Next(MAX_OFFLINE_IDLE_ANIMS));

        // Replays what arrived before init: the online flag, the stored model and the last
        // requested emotion.
        UpdateOnLineStatus();
        if(model != null) UpdateAvatar(model);
        if(emotionToShow != null) UpdateEmotion(emotionToShow.Value);
        base.OnInit();
    }

    void UpdateOnLineStatus(){
        
        // anim is only assigned in OnInit, so setter calls before init return here and OnInit
        // applies the flag later.
        if(!inited) return;
        
        anim.SetBool("Online", IsOnline);
        // For a NextDouble in [0, 1) the speed lies in [0.5, 1.5); a draw of 0.2 gives 1 + (0.2 -
        // 0.5) = 0.7.
        anim.speed = 1f + ((float)Pool.Random.NextDouble() - 0.5f);
    }

    /// <summary>
    /// Just updates avatar when event occours
    /// </summary>
    private void HandleUserAvatarChanged(AvatarChangedEvent avatarEvent) {
        UpdateAvatar(avatarEvent.NewAvatar);
    }

    protected override void DoDestroy(){
        ClearAllShapes();
        Pool.Observer.RemoveListener<AvatarChangedEvent>(HandleUserAvatarChanged);
        base.DoDestroy();
    }
    public enum Emotions { Greetings, Winner, Looser, Applause, Complain, Facepalm }
    
    Emotions? emotionToShow;

    public void ShowEmotions(Emotions emotion) {
        // Before init only the latest emotion is kept; earlier ones are overwritten and OnInit
        // plays just that one.
        if(inited) UpdateEmotion(emotion);
        else emotionToShow = emotion;
    }

    private void UpdateEmotion(Emotions emotion) {
        anim.SetBool("Owner", IsOwner);
        // The trigger name is the enum member's name, so the Animator needs a trigger for each
        // Emotions value; Owner is set first so the transition can read it.
        anim.SetTrigger(emotion.ToString());
    }

    public void SetShopPose(){
        // anim is only assigned in OnInit, so this has to be called after init.
        anim.SetBool("Shop", true);
    }

    public void SetCue(Cue cue) {
        StartCoroutine(TrySetCue(cue));
    }

    public void SetCue(short cueId){
        Cue cue = Pool.Defs.Cues.GetItemById(cueId);

        if(cue == null) {
            Drarorel.Diagnostics.Logger.WriteError("AvatarView SetCue", "Can't find cue with id: " + cueId);
            return;
        }

        SetCue(cue);
    }

    private IEnumerator TrySetCue(Cue cue) {
        // Polls once per frame until a child named TexturedCue exists; CueGameObject searches by
        // name on every check, and the wait lasts until the child appears or the object is
        // disabled or destroyed.
        while(CueGameObject == null){
            yield return null;
        }

        try {
            CueReplacer.Replace(CueGameObject, cue);
        } catch (Exception e) {
            Drarorel.Diagnostics.Logger.WriteError(e, "AvaterView.TrySetCue", "Error when replacing cue.");
        }
    }

    private  IEnumerator TrySetCueLayer(short layer) {
        while(CueGameObject == null){
            yield return null;
        }

        CueGameObject.layer = layer;
    }

    public void SetCueLayer(short layer) {
        StartCoroutine(TrySetCueLayer(layer));
    }

    private GameObject CueGameObject {
        get {
            return GetChildGameObject("TexturedCue");
        }
    }

    public bool IsInited {
        get {
            return inited;
        }
    }

    public void UpdateAvatar(PoolAvatar model){

        this.model = model;
        // Each new model gets its own single retry in OnAllComponentsLoaded.
        retried = false;
        
        // Before init the model is only stored; OnInit calls back here once the placeholders and
        // skeleton exist.
        if(inited){
            
            componentsLoader = new Assets.Scripts.Pool.View.Avatar.DefaultAvatarComponentsProvider();

            // When the default provider can load this model synchronously it is used alone;
            // otherwise a Ghost fallback is requested first and the real parts second.
            if(componentsLoader.IsSyncLoadAvailable(model)){
                componentsLoader.LoadComponents(OnAllComponentsLoaded, model);
            }else{

                // injeta os componentes default
                    componentsLoader.LoadComponents(OnAllComponentsLoaded, CreateFallbackCharacter());
                
                // insere os componentes reais
                    componentsLoader = new Assets.Scripts.Pool.View.Avatar.AvatarComponentsProvider();
                    // OnAllComponentsLoaded applies whatever provider this field holds when the
                    // callback runs, not the one that issued the load, so this reassignment
                    // decides what later callbacks read.
                    componentsLoader.LoadComponents(OnAllComponentsLoaded, model);
            }
        }
    }

    private void OnAllComponentsLoaded(IAsyncResult result){
        try{
            // The callback's result is ignored; the parts come from the componentsLoader field.
            ApplyComponents(componentsLoader);
        }
        catch(Exception ex){
            Drarorel.Diagnostics.Logger.WriteError(ex, "AvatarView.OnAllComponentsLoaded", "Error when trying to update avatar view: " + ex.GetType().Name);
            // On failure it retries once with the default provider and no model.
            if(retried) return;
            retried = true;
            componentsLoader = new Assets.Scripts.Pool.View.Avatar.DefaultAvatarComponentsProvider();
            // The retry's callback re-enters this method; a second failure is logged and stops at
            // the retried check.
            componentsLoader.LoadComponents(OnAllComponentsLoaded, null);
        }
    }

    private void ApplyComponents(Assets.Scripts.Pool.View.Avatar.IAvatarComponentsProvider provider){

        // The base prefab comes from the first provider that reaches this line and is kept for
        // later applies.
        if(Prefab == null) Prefab = provider.GetAvatarBase();

        this.ClearAllShapes();

        if(shapes == null) shapes = new Dictionary<PoolAvatar.ShapeTypes, List<GameObject>>();

        // Enum.GetValues returns values sorted by number. HAIR, NOSE, MUSTACHE and the ears are
        // parented to placeholders found only while HEAD is processed, and shapesStatic, read
        // after the loop, is set only there, so HEAD must sort before those types.
        foreach(var val in Enum.GetValues(typeof(PoolAvatar.ShapeTypes))){

            var type = (PoolAvatar.ShapeTypes)val;

            if(type == PoolAvatar.ShapeTypes.NONE) continue;

            var go = provider.ShapeByType(type);
            var instance = this.InstantiateChild(go, GetParentFor(type, left: false));
            
            // One instance per type, in a one-element list that ClearAllShapes destroys on the
            // next apply.
            shapes[type] = new List<GameObject>() { instance };
            var skinnedMeshRenderer = instance.GetComponentInChildren<SkinnedMeshRenderer>();
            
            if (skinnedMeshRenderer != null){
                
                // trocar o material
                var materials = skinnedMeshRenderer.GetComponent<Renderer>().materials;

                // Unity's materials getter returns an array of the renderer's instanced materials,
                // so changes only take effect through the assignment after the loop.
                for(int i = 0; i < materials.Length; i++) {

                    var material = materials[i];

                    // se o material que tem no shape for um marcador, troca por um novo
                    if(material.name.IndexOf(CLOTH_MAT) > -1) {
                        // The cast reuses the shape value's number as a MaterialTypes, so the two
                        // enums must give each clothing part the same value.
                        var newMaterial = provider.MaterialByType((PoolAvatar.MaterialTypes)val);
                        materials[i] = newMaterial;
                    } else if( material.name.IndexOf(SKIN_MAT) > -1) {
                        // Skin markers take the Skin material whatever the part, so skin showing
                        // on clothing pieces matches the body.
                        var newMaterial = provider.MaterialByType(PoolAvatar.MaterialTypes.Skin);
                        materials[i] = newMaterial;
                    }
                }

                skinnedMeshRenderer.GetComponent<Renderer>().materials = materials;
            
            }else{
                // A part with no skinned renderer needs a MeshRenderer and gets one material for
                // the whole mesh, chosen by the same enum cast.
                var renderer = instance.GetComponentInChildren<MeshRenderer>();
                renderer.GetComponent<Renderer>().material = provider.MaterialByType((PoolAvatar.MaterialTypes)val);
            }

            // renderLayer comes from the base mediator; each new instance gets it here, and the
            // whole view again after the loop when it isn't -1.
            this.SetRenderLayer(renderLayer, instance.transform);

            if (type == PoolAvatar.ShapeTypes.HEAD){

                var head = shapes[PoolAvatar.ShapeTypes.HEAD][0];

                earLPlaceHolder = this.GetChildGameObject(head, "PlaceholderEarL");
                earRPlaceHolder = this.GetChildGameObject(head, "PlaceholderEarR");
                nosePlaceHolder = this.GetChildGameObject(head, "PlaceholderNose");
                mustachePlaceHolder = this.GetChildGameObject(head, "PlaceholderMustache");
                hairPlaceHolder = this.GetChildGameObject(head, "PlaceholderHair");

                shapesStatic = new Dictionary<PoolAvatar.MaterialTypes, GameObject>();

                foreach(var pair in Assets.Scripts.Pool.View.Avatar.AvatarViewDef.NonChangableShapesNames){
                    var shape = this.GetChildGameObject(head, pair.Value);
                    shapesStatic.Add(pair.Key, shape);
                }
            }

            // Only upper body, bottom body and shoes are rebound to the shared skeleton; head
            // pieces follow through their placeholder parents.
            if (IsSkinnable(type)){

                var skin = shapes[type][0].GetComponentInChildren<SkinnedMeshRenderer>();
                var bones = new Transform[skin.bones.Length];

                // Each of the piece's bones is swapped for the reference skeleton bone with the
                // same name; a bone with no match stays null in the new array, and with duplicate
                // names the last match wins.
                for (int i = 0; i < skin.bones.Length; i++){
                    
                    var bone = skin.bones[i];

                    foreach (var refBone in skinRef.bones){

                        if (bone.name == refBone.name){
                            bones[i] = refBone;
                        }
                    }
                }
           
                skin.bones = bones;
            }
        }

        // Each static face part gets the material for its type; a type the provider cannot supply
        // is logged and that part left as it was.
        foreach(var item in shapesStatic){

            var material = provider.MaterialByType(item.Key);
            if(material == null){
                Drarorel.Diagnostics.Logger.WriteError("AvatarView.ApplyComponents", "IavatarComponentsProvider cant provide material, type: " + item.Key);
                continue;
            }

            item.Value.GetComponent<MeshRenderer>().material = provider.MaterialByType(item.Key);
        }

        if(this.renderLayer != -1){
            SetRenderLayer(renderLayer, null);
        }
    }

    bool IsSkinnable(PoolAvatar.ShapeTypes type){
        return (type == PoolAvatar.ShapeTypes.BOTTOMBODY || type == PoolAvatar.ShapeTypes.UPPERBODY || type == PoolAvatar.ShapeTypes.SHOES);
    }

    /// <summary>
    /// Head parts go on the placeholders found under the current head; every other type goes under
    /// this view's parent, or null when it has none.
    /// </summary>
    Transform GetParentFor(PoolAvatar.ShapeTypes type, bool left = false) {
        switch (type) {
            case PoolAvatar.ShapeTypes.HEAD:
                return headPlaceholder.transform;
            case PoolAvatar.ShapeTypes.HAIR:
                return hairPlaceHolder.transform;
            case PoolAvatar.ShapeTypes.NOSE:
                return nosePlaceHolder.transform;
            case PoolAvatar.ShapeTypes.MUSTACHE:
                return mustachePlaceHolder.transform;
            case PoolAvatar.ShapeTypes.EARLEFT:
                return  earLPlaceHolder.transform;
            case PoolAvatar.ShapeTypes.EARRIGHT:
                return  earRPlaceHolder.transform;
        }

        return transform.parent != null ? transform.parent.transform : null;
    }

    private Drarorel.Multiplayer.Users.PoolAvatar CreateFallbackCharacter(){
        // Fallback model with Ghost body materials and Invisible hair and face materials, applied
        // before the real parts; shape fields keep PoolAvatar's defaults.
        Drarorel.Multiplayer.Users.PoolAvatar defaultModel = new Drarorel.Multiplayer.Users.PoolAvatar();

        defaultModel.Skin = "Ghost";
        defaultModel.UpperBodyMat = "Ghost";
        defaultModel.BottomBodyMat = "Ghost";
        defaultModel.ShoesMat = "Ghost";
        defaultModel.HairMat = "Invisible";
        defaultModel.EyeBrows = "Invisible";
        defaultModel.Eyes = "Invisible";
        defaultModel.Mouth = "Invisible";

        return defaultModel;
    }

    private void ClearAllShapes(){
        // shapes stays null until the first apply. Destroy takes effect at the end of the frame,
        // while the dictionary is cleared now so ApplyComponents fills it afresh.
        if(shapes != null){
            foreach (var kvp in shapes){
                foreach (var shape in kvp.Value){
                    GameObject.Destroy(shape);
                }
            }
            shapes.Clear();
        }

    }
    
}
