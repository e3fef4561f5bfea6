/*
 * Creates UI mediators from prefabs and places them under the parent objects for each layer. Each
 * method maps a mediator type to an asset ID, fetches the prefab from the asset locator and
 * instantiates it. Most methods then run CreateView unless asked to postpone it. Every mediator
 * made through InstantiateMediator has its Opened and Closed events forwarded to the manager's own
 * events, so listeners see any view opening or closing. The parent properties must be assigned
 * before the methods that use them.
 */
using System;
using UnityEngine;
using Drarorel.Multiplayer.Games;
using Assets.Scripts.Common.View;
using Drarorel.Diagnostics;
using Logger = Drarorel.Diagnostics.Logger;

public class UIManager : BaseUIManager 
{
	public event Action<Type> Opened;
	public event Action<Type> Closed;

	public GameObject MainCanvas { get; set; }
	public GameObject GuiParent { get; set; }
	public GameObject PopUpParent { get; set; }
	public GameObject NotificationParent { get; set; }
	public GameObject SpecialNotificationParent { get; set; }
	public GameObject SpecialPopUpParent { get; set; }

	public static string TypeToMediatorId<T>()
	{
		// Removes every occurrence of "Mediator" from the type name, so ShopMediator becomes Shop.
		return typeof(T).Name.Replace("Mediator", string.Empty);
	}

	public static string TypeToMediatorId(Type type)
	{
		return type.Name.Replace("Mediator", string.Empty);
	}

	/// <summary>
	/// Looks the prefab up among custom mediators under subFolders. When postponedViewCreation is
	/// true, the caller must call CreateView itself.
	/// </summary>
	public T CreateCustomView<T>(GameObject parent, string subFolders = "", bool postponedViewCreation = false) where T : BaseMediator
	{
		GameObject prefab = CommonLocator.Assets.GetCustomMediator(TypeToMediatorId<T>(), subFolders);

		T customView = InstantiateMediator<T>(prefab, parent);

		if (!postponedViewCreation)
			customView.CreateView<T>();

		return customView;
	}

	public T CreateUI<T>() where T : BaseMediator
	{
		// Places the view under GuiParent, with no subfolder, and creates it immediately.
		return CreateView<T>(GuiParent);
	}

	public T CreateView<T>(GameObject parent = null, string subFolder = "", bool postponedViewCreation = false) where T : BaseMediator
	{
		string id = TypeToMediatorId<T>();

		GameObject prefab = CommonLocator.Assets.GetGUIMediatorPrefabByID(id, subFolder);

		T popup = InstantiateMediator<T>(prefab, parent);

		if (!postponedViewCreation)
			popup.CreateView<T>();

		return popup;
	}

	public virtual T CreatePopUp<T>() where T : BaseMediator
	{
		string id = TypeToMediatorId<T>();

		GameObject prefab = CommonLocator.Assets.GetPopUpMediatorPrefabByID(id);
			
		T popup = InstantiateMediator<T>(prefab, PopUpParent);
		// Returns the result of CreateView rather than the instance itself.
		return popup.CreateView<T>();
	}

	public T ShowSpecialPopUp<T>() where T : BaseMediator
	{
		// Unlike the other methods, the ID is the full type string, namespace and "Mediator"
		// included, and CreateView is never called.
		string id = typeof(T).ToString();

		GameObject prefab = CommonLocator.Assets.GetPopUpMediatorPrefabByID(id);
			
		return InstantiateMediator<T>(prefab, SpecialPopUpParent);
	}

	public GameObject ShowNewCanvas(string canvasName)
	{
		GameObject prefabCanvas = CommonLocator.Assets.GetCanvasMediatorPrefabByID(canvasName);

		// The canvas is created with no parent.
		return InstantiateCanvas(prefabCanvas);
	}

	public T ShowNewCanvas<T>() where T : BaseMediator
	{			
		string id = TypeToMediatorId<T>();
		GameObject prefab = ShowNewCanvas(id);
		// Returns null if the canvas root has no T component.
		return prefab.GetComponent<T>();
	}

	public T ShowNotification<T>() where T : BaseMediator
	{
		string id = TypeToMediatorId<T>();

		GameObject prefab = CommonLocator.Assets.GetNotificationMediatorPrefabByID(id);

		// Created with no parent and no CreateView call.
		return InstantiateMediator<T>(prefab);
	}

	protected GameObject InstantiateCanvas(GameObject prefabMediator, GameObject parent = null)
	{
		GameObject instanceMediator = GameObject.Instantiate(prefabMediator) as GameObject;
		if (parent != null)
		{
			// Passing false keeps the prefab's local transform relative to the new parent.
			instanceMediator.transform.SetParent(parent.transform, false);
		}
		// Zeroes the position relative to the parent, or to the world when no parent is given.
		instanceMediator.transform.localPosition = Vector3.zero;

		return instanceMediator;
	}

	protected T InstantiateMediator<T> (GameObject prefabMediator, GameObject parent = null) where T : BaseMediator
	{
		// A null prefab is only logged, and instantiation is still attempted.
		if (prefabMediator == null)
		{
			Logger.WriteError("UIManager.InstantiateMediator", "Provided empty prefab for instantiation! " + typeof(T).Name);
		}

		T instanceMediator = Instantiate<T>(prefabMediator, parent);

		if (instanceMediator == null)
		{
			Logger.WriteError("UIManager.InstantiateMediator", "Prefab does not contain " + typeof(T).Name);
			// Returns null when the prefab lacks T; callers that chain CreateView will then throw.
			return null;
		}

		instanceMediator.transform.localPosition = Vector3.zero;

		// Events are subscribed on the T component, so Opened and Closed reach this manager's
		// events.
		T baseMediator = instanceMediator.GetComponent<T>();
		baseMediator.Opened += OnOpened;
		baseMediator.Closed += OnClosed;

		return baseMediator;
	}

	private void OnOpened(Type mediatorType)
	{
		if (Opened != null)
		{
			Opened(mediatorType);
		}
	}

	protected void OnClosed(Type obj)
	{
		if (Closed != null)
		{
			Closed(obj);
		}
	}
}
