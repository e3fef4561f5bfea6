/*
 * Base for UI mediators that own a cloned UI hierarchy, wire its buttons, toggles and sliders to
 * handlers, and tear it all down on close. A UI comes from CreateView or from Start. Both run
 * PreInit, clone Prefab under UIParent and assign the UI property, whose setter marks the mediator
 * inited and runs OnInit. OnInit raises Opened and applies any stored render layer. The Attach
 * methods remember each handler per control so that RemoveListeners can undo them. Destroy runs
 * the close animation; when it completes, the UI and the mediator's game object are destroyed and
 * Closed is raised once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Drarorel.ClientSDK.Core;
using Drarorel.ClientSDK.Localization;
using Drarorel.Diagnostics;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events.UI;

using SDK = Drarorel.SDK;

public class BaseMediator : MonoBehaviorDrarorel
{
    [Header("Mediator settings")]
    [SerializeField]
    protected GameObject Prefab;
    /// <summary>
    /// Not assigned here; a subclass can set it in PreInit, before the clone is made.
    /// </summary>
    protected Transform UIParent;

    private GameObject ui;
    protected bool inited;
    /// <summary>
    /// True once the UI has been set and OnInit has run.
    /// </summary>
    public bool Inited { get { return inited; } }
    /// <summary>
    /// Set by DoDestroy when the UI is torn down, and read through Destroyed to skip a repeated
    /// close and pending WaitFor callbacks.
    /// </summary>
    protected bool destroyed;
    [HideInInspector]
    public bool IsOnBackground;
    /// <summary>
    /// The handler registered for each control, kept so that exactly that delegate can be removed
    /// later; re-attaching to the same control overwrites its entry.
    /// </summary>
    private Dictionary<GameObject, UnityAction> ButtonHandlers;
    private Dictionary<GameObject, UnityAction<bool>> ToggleHandlers;
    private Dictionary<GameObject, UnityAction<float>> SliderHandlers;

    public BaseMediator()
    {
        this.ButtonHandlers = new Dictionary<GameObject, UnityAction>();
        this.ToggleHandlers = new Dictionary<GameObject, UnityAction<bool>>();
        this.SliderHandlers = new Dictionary<GameObject, UnityAction<float>>();
    }

    public GameObject UI {
        get { return ui; }
        set {
            try
            {
                // Replacing an existing UI first tears it down: its listeners are removed and the
                // old UI is destroyed, while the mediator itself stays live.
                if (ui != null) { DestroyUI(); destroyed = false; }
                ui = value;
                // Drops the "(Clone)" suffix Unity gives instantiated objects, so "Panel(Clone)"
                // becomes "Panel". Assigning null tears down the old UI and then throws here; the
                // catch logs it, and inited keeps its earlier value.
                this.UI.name = this.UI.name.Replace("(Clone)", string.Empty);
                // Set before OnInit, so the SetRenderLayer call inside it actually applies the
                // layer.
                inited = true;
                OnInit();
            }
            catch (Exception e)
            {
                Logger.WriteError(e, "BaseMediator.UI setter", "Error when initializing UI.");
            }
        }
    }

    /// <summary>
    /// -1 means no layer chosen, in which case SetRenderLayer leaves layers untouched.
    /// </summary>
    protected int renderLayer = -1;

    /// <summary>
    /// Write-only. Before init the value is only stored, and OnInit applies it later; after init it
    /// is applied to the whole UI tree at once.
    /// </summary>
    public int RenderLayer
    {

        set
        {
            if (inited)
            {
                SetRenderLayer(value);
            }
            else
            {
                renderLayer = value;
            }
        }
    }

    protected bool Destroyed
    {
        get
        {
            // Unity's overloaded == makes a destroyed gameObject compare equal to null, so this
            // also catches destruction from outside the mediator.
            return this.destroyed || this.gameObject == null;
        }
    }

    //For prefabs, application doesn't allow Start any method if script is allocated in prefab.
    public T CreateView<T>() where T : BaseMediator
    {
        try
        {
            PreInit();
            UI = InstantiateChild(this.Prefab, UIParent);
        }
        catch (Exception e)
        {
            Logger.WriteError(e, "BaseMediator.CreateView", "Error when initializing mediator.");
        }

        // Returned even when setup failed and was logged, so the caller can get a mediator without
        // a UI. The cast throws InvalidCastException if T is not this mediator's type.
        return (T)(object)this;
    }

    //For game objects placed on the scene, Start works
    public virtual void Start()
    {
        try
        {
            // Skips creation when a UI was already assigned, for example by CreateView, so the
            // mediator is not given a second UI.
            if (this.UI == null)
            {
                PreInit();

                // Only logs; the instantiation below is still attempted.
                if (Prefab == null) Logger.WriteError("BaseMediator.Start", this.GetType() + " Does not have prefab!!!");
                UI = InstantiateChild(Prefab, UIParent);
            }
        }
        catch (Exception e)
        {
            Logger.WriteError(e, "BaseMediator.Start", "Error when initializing mediator.");
        }
    }

    /// <summary>
    /// Override if you have to set something before the UI gets initialized.
    /// </summary>
    protected virtual void PreInit()
    {

    }

    protected virtual void OnInit()
    {
        // Overrides should call base, so that Opened fires and a layer set before init gets
        // applied.
        StartOpenAnimation();
        SetRenderLayer(renderLayer);
    }

    protected virtual void StartOpenAnimation()
    {
        // Raises Opened with the concrete mediator type. Derived classes cannot invoke the event
        // themselves, so an override that skips base never raises it.
        if (Opened != null) Opened(this.GetType());
    }

    public event Action<System.Type> Opened;
    public event Action<System.Type> Closed;

    protected Text GetTextField(string Name)
    {
        return GetComponentFromChildWithName<Text>(Name);
    }

    protected LocalizableText GetLocTextField(string Name)
    {
        return GetComponentFromChildWithName<LocalizableText>(Name);
    }

    protected RawImage GetRawImage(string Name)
    {
        return GetComponentFromChildWithName<RawImage>(Name);
    }

    protected T GetComponentFromChildWithName<T>(string Name) where T : Component
    {
        GameObject GObj = GetChildGameObject(this.UI, Name);

        if (GObj == null)
        {
            Logger.WriteError("BaseMediator.GetComponentFromChildWithName", "There is no Child with name : " + Name + " in " + this.UI.name);
        }

        // A missing child is logged, after which dereferencing GObj throws a
        // NullReferenceException to the caller.
        return GObj.GetComponent<T>();
    }

    protected T GetComponentFromChildWithName<T>(string Name, GameObject parent) where T : Component
    {
        GameObject GObj = GetChildGameObject(parent, Name);

        if (GObj == null)
        {
            Logger.WriteError("BaseMediator.GetComponentFromChildWithName", "There is no Child with name : " + Name + " in " + parent.name);
        }

        return GObj.GetComponent<T>();
    }

    protected T GetComponentFromChildWithName<T>(string Name, string parentName) where T : Component
    {
        // Finds the parent by name first, then the child inside it. A missing parent makes the
        // second lookup return null too.
        GameObject parent = this.GetChildGameObject(parentName);
        GameObject GObj = GetChildGameObject(parent, Name);

        if (GObj == null)
        {
            Logger.WriteError("BaseMediator.GetComponentFromChildWithName", "There is no Child with name : " + Name + " in " + parentName);
        }

        return GObj.GetComponent<T>();
    }

    protected GameObject GetChildGameObject(string withName)
    {
        return GetChildGameObject(this.UI, withName);
    }

    protected GameObject GetChildGameObject(GameObject fromGameObject, string withName)
    {
        // The start object itself counts as a match, and a null start returns null.
        if (fromGameObject == null || fromGameObject.name == withName)
            return fromGameObject;

        // Inactive children are included. GetComponentsInChildren also returns the root, and among
        // children with the same name the first in hierarchy order wins.
        var allTransforms = fromGameObject.transform.GetComponentsInChildren<Transform>(true);
        foreach (Transform t in allTransforms)
        {
            if (t.gameObject.name == withName)
            {
                return t.gameObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Called from DestroyUI while the controls still exist, so each stored handler can be detached
    /// from its component.
    /// </summary>
    protected void RemoveListeners()
    {
        this.RemoveButtonListeners();
        this.RemoveToggleListeners();
        this.RemoveSliderListeners();
    }

    protected void RemoveSliderListeners()
    {
        // Undoes the registrations made by AttachSliderListener, then empties the map.
        foreach (KeyValuePair<GameObject, UnityAction<float>> entry in this.SliderHandlers)
        {
            var slider = entry.Key.GetComponent<Slider>();
            slider.onValueChanged.RemoveListener(entry.Value);
        }

        this.SliderHandlers.Clear();
    }

    protected void RemoveButtonListeners()
    {
        foreach (KeyValuePair<GameObject, UnityAction> entry in this.ButtonHandlers)
        {
            var button = entry.Key.GetComponent<Button>();
            button.onClick.RemoveListener(entry.Value);
        }

        this.ButtonHandlers.Clear();
    }

    protected void RemoveToggleListeners()
    {
        foreach (KeyValuePair<GameObject, UnityAction<bool>> entry in this.ToggleHandlers)
        {
            var toggle = entry.Key.GetComponent<Toggle>();
            toggle.onValueChanged.RemoveListener(entry.Value);
        }

        this.ToggleHandlers.Clear();
    }

    protected void AttachSliderListener(string nameIU, Action<float> func)
    {
        GameObject button = GetChildGameObject(this.UI, nameIU);

        if (button == null)
        {
            Logger.WriteError("BaseMediator.AttachSliderListener", "The GameObject : " + nameIU + " doesn't exist.");
            return;
        }

        this.AttachSliderListener(button, func);
    }

    protected void AttachSliderListener(GameObject slider, Action<float> func)
    {
        var sliderComponent = slider.GetComponent<Slider>();

        if (sliderComponent == null)
        {
            Logger.WriteError("BaseMediator.AttachSliderListener", "The GameObject : " + slider.name + " in " + this.GetType().ToString() + " doesn't have Button component");
            return;
        }

        // Wraps the Action so it can be added to the UnityEvent, and keeps a reference that can be
        // removed later.
        UnityAction<float> handler = (val) =>
        {
            func(val);
        };

        // RemoveAllListeners clears every listener added from script, while inspector-assigned
        // ones stay. The control therefore ends up with this handler alone, and attaching twice
        // replaces the first handler instead of stacking a second one.
        sliderComponent.onValueChanged.RemoveAllListeners();
        sliderComponent.onValueChanged.AddListener(handler);

        // The indexer overwrites an existing entry, so each control keeps one entry at most.
        this.SliderHandlers[slider] = handler;
    }


    protected void AttachButtonListener(string nameIU, Action func)
    {
        GameObject button = GetChildGameObject(this.UI, nameIU);

        if (button == null)
        {
            Logger.WriteError("BaseMediator.AttachButtonListener", "The GameObject : " + nameIU + " doesn't exist.");
            return;
        }

        this.AttachButtonListener(button, func);
    }

    protected void AttachButtonListener(GameObject button, Action func)
    {
        var buttonComponent = button.GetComponent<Button>();

        if (buttonComponent == null)
        {
            Logger.WriteError("BaseMediator.AttachButtonListener", "The GameObject : " + button.name + " in " + this.GetType().ToString() + " doesn't have Button component");
            return;
        }

        UnityAction handler = () =>
        {
            // Each click is reported to analytics with the mediator type and control name. The
            // click sound then plays if an Sfx service exists, and only after that does func run.
            PoolAnalytics.HandleButtonClick(this.GetType(), button.name);

            if (Pool.Sfx != null) Pool.Sfx.PlaySoundOnCam(SfxType.MenuAndSystem.ButtonClick);

            func();
        };

        // As with sliders, this replaces any earlier script listeners on the button.
        buttonComponent.onClick.RemoveAllListeners();
        buttonComponent.onClick.AddListener(handler);

        this.ButtonHandlers[button] = handler;
    }


    protected void AttachToggleListener(string nameIU, Action<bool> func)
    {
        GameObject button = GetChildGameObject(this.UI, nameIU);

        if (button == null)
        {
            Logger.WriteError("BaseMediator.AttachToggleListener", "The GameObject : " + nameIU + " doesn't exist.");
            return;
        }

        this.AttachToggleListener(button, func);
    }


    protected virtual void AttachToggleListener(GameObject button, Action<bool> func)
    {
        var toggleComponent = button.GetComponent<Toggle>();

        if (toggleComponent == null)
        {
            Logger.WriteError("BaseMediator.AttachToggleListener", "The GameObject : " + button.name + " in " + this.GetType().ToString() + " doesn't have Toggle component");
            return;
        }

        UnityAction<bool> handler = (bool val) =>
        {
            // Only a switch to on is reported as a click, while func receives both states.
            if (val) PoolAnalytics.HandleButtonClick(this.GetType(), button.name);
            func(val);
        };

        toggleComponent.onValueChanged.RemoveAllListeners();
        toggleComponent.onValueChanged.AddListener(handler);

        this.ToggleHandlers[button] = handler;
    }

    public void Destroy()
    {
        try
        {
            // Any exception from the close sequence is logged and not rethrown.
            this.StartCloseAnimation();
        }
        catch (Exception e)
        {
            Logger.WriteError(e, "BaseMediator.Destroy", "Error during mediator destroy");
        }
    }

    protected virtual void DoDestroy()
    {
        // Overrides should call base, because this flag is what stops a second close and pending
        // WaitFor callbacks.
        this.destroyed = true;
    }

    protected virtual void StartCloseAnimation()
    {
        // The default closes at once. An animated override must call OnCloseAnimationComplete when
        // its animation finishes.
        this.OnCloseAnimationComplete();
    }

    protected void OnCloseAnimationComplete()
    {
        // Makes closing run once: a later call, after DoDestroy has set the flag, returns here.
        if (Destroyed) return;


        if (this.UI != null) DestroyUI();
        // With an argument, this resolves to Unity's Object.Destroy, not the mediator's
        // parameterless Destroy. Unity removes the object at the end of the frame.
        if (this.gameObject != null) Destroy(this.gameObject);

        if (this.Closed != null)
        {
            this.Closed(this.GetType());
            // Cleared after firing, so each subscriber is called at most once and then released.
            this.Closed = null;
        }
    }

    private void DestroyUI()
    {
        // Listeners are removed while the controls still exist, then the flag is set, and only
        // then is the UI object destroyed.
        this.RemoveListeners();
        DoDestroy();
        Destroy(this.UI);
    }

    protected void SetRenderLayer(int layer, Transform root = null)
    {
        if (layer == -1) return;

        // Stored first, so a call made before init is remembered and applied later by OnInit.
        renderLayer = layer;
        if (!inited) return;
        if (root == null) root = this.UI.transform;
        root.gameObject.layer = layer;
        // Enumerating a Transform yields its direct children, and the recursion covers every
        // descendant, inactive ones included.
        foreach (Transform child in root)
        {
            SetRenderLayer(layer, child);
        }
    }

    public virtual void SetEnable(bool val)
    {
        if (this.UI != null)
        {
            // A null UI leaves only the mediator's own object to be switched.
            this.UI.SetActive(val);
        }
        this.gameObject.SetActive(val);
    }

    protected void WaitFor(float secs, Action callBack)
    {
        // The wait runs on the shared CoroutineManager. The callback is skipped if the mediator
        // was destroyed in the meantime, and any exception from it is logged.
        CoroutineManager.Instance.RunCoroutine(WaitingFor(secs, callBack));
    }

    private IEnumerator WaitingFor(float secs, Action callBack)
    {
        // WaitForSeconds follows Time.timeScale, so while timeScale is 0 the callback keeps
        // waiting.
        yield return new WaitForSeconds(secs);

        try
        {
            if (!Destroyed) callBack();
        }
        catch (Exception ex)
        {
            Logger.WriteError(ex, "BaseMediator.WaitingFor", "Error when finishing  WaitingFor coroutine: " + ex.GetType().Name);
        }
    }

}
