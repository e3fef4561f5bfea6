/*
 * Builds a debug menu for a Unity client and reveals it only after a touch gesture and a
 * passphrase. The provider creates a persistent DebugMenuManager on init and forwards timer ticks,
 * Toggle and AddItem to it. The manager watches touches each frame and asks a DebugWindow to show
 * a passphrase dialog. On a match, DebugWindow builds or destroys a uGUI canvas whose
 * DebugMenuScript lists panel buttons and hosts one open panel at a time. Static passInput, show
 * and the cached scale factor are shared by all instances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Drarorel.Providers;
using Drarorel.SDK.Providers;
using Drarorel.Utilities;
using Assets.ClientSDK.Debugging.Panels;
using Assets.ClientSDK.Debugging.Panels.Default;

namespace Assets.ClientSDK.Debugging {
    /// <summary>
    /// Provider facade. It requests main-thread execution and a 100 ms timer, and passes all real
    /// work to the DebugMenuManager created in OnInit.
    /// </summary>
    [Provider(true, "DebugMenu", "Default", ProviderForceInitializationType.Asynchronous)]
    [ProviderRegistration(typeof(DebugMenuProvider), null)]
    public class DebugMenuProvider : ProviderBase<DebugMenuProviderSettings>
    {
        /// <summary>
        /// Computed once from Screen.dpi divided by 160 and then cached in a static field, so later
        /// dpi changes are ignored. For example, a dpi of 320 gives 2.0 and a dpi of 480 gives 3.0.
        /// </summary>
        protected static float ScaleFactor
        {
            get
            {
                if(!scaleFactor.HasValue)
                {
                    scaleFactor = Screen.dpi / 160.0f;
                }
                return scaleFactor.Value;
            }
        }

        /// <summary>
        /// Scales a base size of 24 and rounds it. With a scale of 1.25 (dpi 200) this gives 30,
        /// and with a scale of 3.0 it gives 72.
        /// </summary>
        protected static int FontSize
        {
            get
            {
                return (int)Math.Round(ScaleFactor * 24);
            }
        }

        /// <summary>
        /// Both fields are static, so every DebugWindowPass reads and writes the same typed text
        /// and the same visibility flag.
        /// </summary>
        public static string passInput;
        public static bool show;
        private static float? scaleFactor = null;

        /// <summary>
        /// Lets a menu entry build its panel in code when clicked, instead of instantiating a
        /// prefab.
        /// </summary>
        public delegate DebugMenuPanel DebugPanelCreatorDlg();

        protected override bool MainThreadRequired { get { return true; } }
        public override bool TimerEnabled { get { return true; } }
        public override int TimerIntervalMilis { get { return 100; } }

        private DebugMenuManager debugMenuManager;

        /// <summary>
        /// AddComponent runs the manager's Awake at once, so its DebugWindow exists before settings
        /// are assigned. InitFinished sits in finally so the provider always reports completion,
        /// with the exception header and message on failure.
        /// </summary>
        protected override void OnInit()
        {
            bool success = true;
            string message = null;
            try
            {
                var gameObject = new GameObject("DebugMenuManager");
                debugMenuManager = gameObject.AddComponent<DebugMenuManager>();
                debugMenuManager.settings = settings;
            }
            catch(Exception e)
            {
                success = false;
                message = e.ToHeader() + Environment.NewLine + e.ToMessage();
            }
            finally
            {
                InitFinished(success, message);
            }
        }

        /// <summary>
        /// The menu root and any passphrase dialog components live on or under the manager's
        /// object, so destroying it removes them too.
        /// </summary>
        protected override void OnDeInit()
        {
            if(debugMenuManager != null)
            {
                UnityEngine.Object.Destroy(debugMenuManager.gameObject);
            }

            base.OnDeInit();
        }

        /// <summary>
        /// The manager is null before init and after a failed init, so ticks are dropped until it
        /// exists.
        /// </summary>
        public override void OnTimer()
        {
            if(debugMenuManager == null)
            {
                return;
            }
            debugMenuManager.OnTimer();
        }

        /// <summary>
        /// Every toggle goes through the passphrase dialog, including a toggle that would hide an
        /// open menu.
        /// </summary>
        public void Toggle()
        {
            if(debugMenuManager != null)
            {
                debugMenuManager.Toggle();
            }
        }

        /// <summary>
        /// Unlike Toggle, this does not check for the manager, so call it only after init has
        /// succeeded.
        /// </summary>
        public void AddItem(string name, DebugMenuPanelMono panelPrefab)
        {
            debugMenuManager.AddItem(name, panelPrefab);
        }

        /// <summary>
        /// IMGUI modal dialog. On OK it compares the CRC32 of the typed text with the expected
        /// value, and on a match it calls onSuccess with the stored parentGO and settings.
        /// </summary>
        private class DebugWindowPass : MonoBehaviour
        {
            /// <summary>
            /// Sized from the screen at construction: half the width and three quarters of the
            /// height.
            /// </summary>
            private int DialogWindowsWidth = Screen.width / 2;
            private int DialogWindowsHeight = Screen.height * 3 / 4;

            private const int ButtonHeight = 60;
            private const int TextFieldHeight = 60;

            private Rect windowRect;
            private long expectedPassword;
            private Action<GameObject, DebugMenuProviderSettings> onSuccess;

            internal GameObject parentGO;
            internal DebugMenuProviderSettings settings;

            private GUIStyle textStyle;
            private GUIStyle buttonStyle;
            private GUIStyle textInputStyle;
            private GUIStyle labelStyle;

            public DebugWindowPass()
            {
                // Centres the dialog. On a 1920x1080 screen it is 960x810, placed at x 480 and y
                // 135.
                windowRect = new Rect((Screen.width - DialogWindowsWidth) / 2, (Screen.height - DialogWindowsHeight) / 2, DialogWindowsWidth, DialogWindowsHeight);
                passInput = string.Empty;
            }

            /// <summary>
            /// The styles are built lazily because GUI.skin can only be read from inside OnGUI.
            /// Each one is then reused.
            /// </summary>
            protected GUIStyle TextStyle
            {
                get
                {
                    if(textStyle == null)
                    {
                        textStyle = new GUIStyle(GUI.skin.textArea);
                        textStyle.alignment = TextAnchor.UpperLeft;
                        textStyle.wordWrap = true;
                        textStyle.padding = new RectOffset(10, 10, 10, 10);
                        textStyle.stretchHeight = true;
                        textStyle.stretchWidth = false;
                        textStyle.fontSize = FontSize;
                    }
                    return textStyle;
                }
            }

            protected GUIStyle ButtonStyle
            {
                get
                {
                    if(buttonStyle == null)
                    {
                        buttonStyle = new GUIStyle(GUI.skin.button);
                        buttonStyle.fontSize = FontSize;
                    }
                    return buttonStyle;
                }
            }

            protected GUIStyle TextInputStyle
            {
                get
                {
                    if(textInputStyle == null)
                    {
                        textInputStyle = new GUIStyle(GUI.skin.textField);
                        textInputStyle.fontSize = FontSize;
                    }
                    return textInputStyle;
                }
            }

            protected GUIStyle LabelStyle
            {
                get
                {
                    if(labelStyle == null)
                    {
                        labelStyle = new GUIStyle(GUI.skin.label);
                        labelStyle.fontSize = FontSize;
                    }
                    return labelStyle;
                }
            }

            /// <summary>
            /// The rect returned by ModalWindow is stored back so the next GUI event draws in the
            /// same place.
            /// </summary>
            private void OnGUI()
            {
                if(show)
                {
                    windowRect = UnityEngine.GUI.ModalWindow(10, windowRect, DialogWindow, "Input passphrase");
                }
            }

            private void DialogWindow(int windowID)
            {
                // Writes straight back into the static passInput, so the text persists between GUI
                // events.
                passInput = GUILayout.TextField(passInput, TextInputStyle, GUILayout.MaxWidth(DialogWindowsWidth));

                if(GUILayout.Button("OK", ButtonStyle, GUILayout.MinHeight(ButtonHeight * ScaleFactor), GUILayout.MaxWidth(DialogWindowsWidth)))
                {
                    // Empty input never matches. A wrong passphrase leaves the dialog open with
                    // its text kept.
                    if(StringUtil.IsNotNullOrEmpty(passInput) && expectedPassword == CryptoUtil.ComputeCrc32(passInput))
                    {
                        if(this.onSuccess != null)
                        {
                            this.onSuccess(parentGO, settings);
                        }
                        show = false;
                    }
                }

                // Cancel only hides the dialog and skips the callback; the component stays
                // attached.
                if(GUILayout.Button("Cancel", ButtonStyle, GUILayout.MinHeight(ButtonHeight * ScaleFactor), GUILayout.MaxWidth(DialogWindowsWidth)))
                {
                    show = false;
                }
            }

            /// <summary>
            /// Store the expectation and callback before setting show, because the next OnGUI reads
            /// them.
            /// </summary>
            public void Open(long expectedPassword, Action<GameObject, DebugMenuProviderSettings> onSuccess)
            {
                this.expectedPassword = expectedPassword;
                this.onSuccess = onSuccess;
                show = true;
            }
        }

        /// <summary>
        /// Owns the menu UI's lifetime and keeps runtime-added items so they are rebuilt each time
        /// the menu is shown again.
        /// </summary>
        private class DebugWindow
        {
            internal GameObject debugGameObject;

            private DebugMenuScript debugMenuScript;
            private readonly List<KeyValuePair<string, DebugMenuPanelMono>> addedItems = new List<KeyValuePair<string, DebugMenuPanelMono>>();
            internal Canvas canvas;
            internal Image menuItems;
            internal Image itemsContent;
            private ScrollRect goItemsContentSR;

            /// <summary>
            /// After CloseWindow destroys the script's object, Unity's overloaded null comparison
            /// makes this false, even though the field was never cleared.
            /// </summary>
            public bool IsShown
            {
                get { return debugMenuScript != null; }
            }

            /// <summary>
            /// menuItems and itemsContent are set by CreateDebugPanel and must be handed to the
            /// script before Init, because every button is parented under menuItemsPanel. Buttons
            /// end up ordered as close, System Info, settings items, then runtime-added items.
            /// </summary>
            public void Create(GameObject parentGO, DebugMenuProviderSettings settings)
            {
                debugGameObject = CreateDebugPanel(parentGO);
                if(debugMenuScript != null)
                {
                    debugMenuScript.menuItemsPanel = menuItems;
                    debugMenuScript.contentPanel = itemsContent;
                    debugMenuScript.Init(settings);
                    foreach(var item in addedItems)
                    {
                        debugMenuScript.AddItem(item.Key, item.Value);
                    }
                }
            }

            /// <summary>
            /// Only delegate-created panels get ticks, because currentDebugPanel is set only on
            /// that path.
            /// </summary>
            public void OnTimer()
            {
                if(debugMenuScript != null)
                {
                    if(debugMenuScript.currentDebugPanel != null)
                    {
                        debugMenuScript.currentDebugPanel.OnTimer();
                    }
                }
            }

            public void Toggle(GameObject parentGO, DebugMenuProviderSettings settings)
            {
                if(debugMenuScript == null)
                {
                    Show(parentGO, settings);
                }
                else
                {
                    Hide();
                }
            }

            /// <summary>
            /// Adds DebugMenuScript first, which runs its Awake and orientation change. It then
            /// builds Canvas, a full-screen Panel with a horizontal layout, a scrollable masked
            /// button column on the left and a content area on the right. It returns goRoot
            /// unchanged.
            /// </summary>
            private GameObject CreateDebugPanel(GameObject goRoot)
            {
                debugMenuScript = goRoot.AddComponent<DebugMenuScript>();

                var goCanvas = new UnityEngine.GameObject("Canvas");
                goCanvas.transform.SetParent(goRoot.transform, false);
                canvas = goCanvas.AddComponent<Canvas>();
                canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                canvas.pixelPerfect = false;
                canvas.targetDisplay = 0;

                var goCanvasGR = goCanvas.AddComponent<GraphicRaycaster>();

                var mainPanelGO = new UnityEngine.GameObject("Panel");
                mainPanelGO.transform.SetParent(goCanvas.transform, false);
                var mainPanelRT = mainPanelGO.AddComponent<RectTransform>();
                // Anchors at 0 and 1 with zero offsets stretch the panel over the whole overlay
                // canvas.
                mainPanelRT.anchorMin = new Vector2(0, 0);
                mainPanelRT.anchorMax = new Vector2(1, 1);
                mainPanelRT.position = new Vector3(0, 0, 0);
                mainPanelRT.offsetMin = new Vector2(0, 0);
                mainPanelRT.offsetMax = new Vector2(0, 0);
                mainPanelRT.anchoredPosition = new Vector2(0, 0);
                mainPanelRT.hasChanged = true;

                var mainPanelIC = mainPanelGO.AddComponent<Image>();
                mainPanelIC.color = new Color(0.36f, 0.13f, 0.75f, 1);
                mainPanelIC.raycastTarget = true;
                mainPanelIC.fillCenter = true;
                mainPanelIC.type = Image.Type.Sliced;

                goCanvasGR.ignoreReversedGraphics = true;
                goCanvasGR.blockingObjects = GraphicRaycaster.BlockingObjects.None;

                var mainPanelHL = mainPanelGO.AddComponent<HorizontalLayoutGroup>();
                mainPanelHL.spacing = 10;
                mainPanelHL.childAlignment = TextAnchor.UpperLeft;
                mainPanelHL.childForceExpandHeight = false;
                mainPanelHL.childForceExpandWidth = false;

                var menuButtonsGO = new UnityEngine.GameObject("imgMenuItems");
                var menuButtonsRT = menuButtonsGO.AddComponent<RectTransform>();
                menuButtonsGO.AddComponent<CanvasRenderer>();
                menuButtonsGO.transform.SetParent(mainPanelGO.transform, false);
                menuButtonsGO.AddComponent<LayoutElement>();
                menuItems = menuButtonsGO.AddComponent<Image>();
                // Almost transparent, but it still acts as the graphic that the Mask clips the
                // button column to.
                menuItems.color = new Color(1, 1, 1, 0.01f);

                var buttonsVerticalLayout = menuButtonsGO.AddComponent<VerticalLayoutGroup>();
                buttonsVerticalLayout.spacing = 15;
                buttonsVerticalLayout.childForceExpandWidth = false;
                buttonsVerticalLayout.childForceExpandHeight = false;

                var buttonsMask = menuButtonsGO.AddComponent<Mask>();
                buttonsMask.showMaskGraphic = true;

                // The scroll rect scrolls the button column's own RectTransform vertically,
                // clamped at its ends.
                var buttonsSR = menuButtonsGO.AddComponent<ScrollRect>();
                buttonsSR.content = menuButtonsRT;
                buttonsSR.vertical = true;
                buttonsSR.horizontal = false;
                buttonsSR.movementType = ScrollRect.MovementType.Clamped;

                var itemsContentGO = new UnityEngine.GameObject("imgItemsContent");
                var itemsContentRT = itemsContentGO.AddComponent<RectTransform>();
                itemsContentGO.AddComponent<CanvasRenderer>();
                itemsContentGO.transform.SetParent(mainPanelGO.transform, false);
                itemsContentGO.AddComponent<LayoutElement>();
                itemsContent = itemsContentGO.AddComponent<Image>();
                itemsContent.color = new Color(1, 1, 1, 0.5f);

                var itemsContentVertical = itemsContentGO.AddComponent<VerticalLayoutGroup>();
                itemsContentVertical.spacing = 0;
                itemsContentVertical.childForceExpandWidth = true;
                itemsContentVertical.childForceExpandHeight = false;

                goItemsContentSR = itemsContentGO.AddComponent<ScrollRect>();
                // Left empty until ButtonClicked assigns the opened panel's RectTransform as
                // content.
                goItemsContentSR.content = null;
                goItemsContentSR.vertical = true;
                goItemsContentSR.horizontal = false;
                goItemsContentSR.movementType = ScrollRect.MovementType.Unrestricted;

                return goRoot;
            }

            /// <summary>
            /// Each show creates a fresh DebugMenuX root under the manager's object, so it persists
            /// across scenes and dies with the manager.
            /// </summary>
            private void Show(GameObject parentGO, DebugMenuProviderSettings settings)
            {
                var goRoot = new UnityEngine.GameObject("DebugMenuX");
                goRoot.transform.SetParent(parentGO.transform);
                Create(goRoot, settings);
            }

            /// <summary>
            /// Destroys the whole DebugMenuX root, canvas and open panel included, and clears the
            /// reference so the next toggle shows again.
            /// </summary>
            private void Hide()
            {
                if(debugMenuScript != null)
                {
                    UnityEngine.Object.Destroy(debugMenuScript.gameObject);
                }
                debugMenuScript = null;
            }

            /// <summary>
            /// Always recorded for later shows, and added at once if the menu is currently open.
            /// </summary>
            public void AddItem(string name, DebugMenuPanelMono panelPrefab)
            {
                addedItems.Add(new KeyValuePair<string, DebugMenuPanelMono>(name, panelPrefab));
                if(debugMenuScript != null)
                {
                    debugMenuScript.AddItem(name, panelPrefab);
                }
            }

            /// <summary>
            /// Each call attaches another DebugWindowPass to parentGO. Toggle is the success
            /// callback, so a correct passphrase shows or hides the menu.
            /// </summary>
            public void AskForPass(GameObject parentGO, DebugMenuProviderSettings settings)
            {
                var userDialogGO = parentGO.AddComponent<DebugWindowPass>();
                userDialogGO.parentGO = parentGO;
                userDialogGO.settings = settings;
                userDialogGO.Open(settings.Password, Toggle);
            }

            /// <summary>
            /// Builds the button list and swaps the one active panel inside the content area.
            /// </summary>
            private class DebugMenuScript : MonoBehaviour
            {
                internal UIBehaviour menuItemsPanel;
                internal UIBehaviour contentPanel;
                private GameObject currentActivePanel;
                private ScreenOrientation gameOrientation;
                internal DebugMenuPanel currentDebugPanel;

                /// <summary>
                /// Runs during AddComponent. It remembers the game's orientation and forces
                /// LandscapeLeft while the menu exists; CloseWindow restores it.
                /// </summary>
                private void Awake()
                {
                    this.gameOrientation = Screen.orientation;
                    if(this.gameOrientation != ScreenOrientation.LandscapeLeft)
                    {
                        Screen.orientation = ScreenOrientation.LandscapeLeft;
                    }
                }

                /// <summary>
                /// Resources.Load returns null for a missing path. Such a button is still added,
                /// and clicking it does nothing because ButtonClicked returns early.
                /// </summary>
                public void Init(DebugMenuProviderSettings settings)
                {
                    AddCloseButton("Close menu");
                    AddItem("System Info", () =>
                                           {
                                               return new SDKDebugPanel();
                                           });

                    foreach(DebugMenuProviderSettings.DebugMenuItemSettings item in settings.Items)
                    {
                        AddItem(item.Title, Resources.Load<GameObject>(item.ResourcePath));
                    }
                }

                public void AddItem(string name, GameObject panelPrefab)
                {
                    AddButton(name, panelPrefab);
                }

                /// <summary>
                /// The component's own GameObject serves as the template that is instantiated on
                /// each click.
                /// </summary>
                public void AddItem(string name, DebugMenuPanelMono panelPrefab)
                {
                    AddButton(name, panelPrefab.gameObject);
                }

                public void AddItem(string name, DebugPanelCreatorDlg panelPrefabCreator)
                {
                    AddButton(name, panelPrefabCreator);
                }

                /// <summary>
                /// Unsubscribes before destroying, so a panel that is being replaced no longer
                /// holds a close handler.
                /// </summary>
                private void CloseCurrentActivePanel()
                {
                    if(currentActivePanel != null)
                    {
                        currentActivePanel.GetComponent<DebugMenuPanelMono>().OnPanelCloseRequested -= this.CloseWindow;
                        Destroy(currentActivePanel);
                        currentActivePanel = null;
                    }
                }

                private void AddCloseButton(string name)
                {
                    // The close entry has no panel; clicking it tears down the whole menu.
                    DebugMenuButton debugMenuButton = new DebugMenuButton(name, null);
                    debugMenuButton.goButton.transform.SetParent(menuItemsPanel.transform, false);
                    debugMenuButton.button.onClick.AddListener(this.CloseWindow);
                }

                private void AddButton(string name, GameObject panelPrefab)
                {
                    DebugMenuButton debugMenuButton = new DebugMenuButton(name, panelPrefab);
                    debugMenuButton.goButton.transform.SetParent(menuItemsPanel.transform, false);
                    // The closure captures the template, so each click instantiates a new copy.
                    debugMenuButton.button.onClick.AddListener(() =>
                                                               {
                                                                   ButtonClicked(panelPrefab, true);
                                                               });
                }

                private void AddButton(string name, DebugPanelCreatorDlg panelPrefabCreator)
                {
                    DebugMenuButton debugMenuButton = new DebugMenuButton(name, null);
                    debugMenuButton.goButton.transform.SetParent(menuItemsPanel.transform, false);
                    debugMenuButton.button.onClick.AddListener(() =>
                                                               {
                                                                   // The creator runs on every click and builds a new
                                                                   // panel directly under the content area. That object
                                                                   // is not a template, so it is used without
                                                                   // instantiating.
                                                                   currentDebugPanel = panelPrefabCreator();
                                                                   ButtonClicked(currentDebugPanel.Create(contentPanel.gameObject), false);

                                                               });
                }

                /// <summary>
                /// A null panel is ignored. Otherwise the previous panel is closed, and the new one
                /// is subscribed to close requests, given a RectTransform and made the content of
                /// the content ScrollRect. The panel must carry a DebugMenuPanelMono.
                /// </summary>
                private void ButtonClicked(GameObject panelGO, bool isPrefab = true)
                {
                    if(panelGO == null)
                    {
                        return;
                    }

                    CloseCurrentActivePanel();
                    // Instantiate creates the copy at the scene root; it is reparented further
                    // down.
                    currentActivePanel = isPrefab ? GameObject.Instantiate<GameObject>(panelGO) : panelGO;

                    // add close notification
                    var panelMono = currentActivePanel.GetComponent<DebugMenuPanelMono>();
                    panelMono.OnPanelCloseRequested += this.CloseWindow;

                    RectTransform rt = currentActivePanel.GetComponent<RectTransform>();
                    if(rt == null)
                    {
                        rt = currentActivePanel.AddComponent<RectTransform>();
                    }

                    // Passing false keeps the panel's local layout values instead of its world
                    // position.
                    currentActivePanel.transform.SetParent(contentPanel.transform, false);
                    var itemsContentSR = contentPanel.GetComponent<ScrollRect>();
                    itemsContentSR.content = rt;
                }

                /// <summary>
                /// Destroys the DebugMenuX root that holds this script and the canvas, and restores
                /// the remembered orientation.
                /// </summary>
                private void CloseWindow()
                {
                    Screen.orientation = gameOrientation;
                    Destroy(this.gameObject);
                }
            }
        }

        /// <summary>
        /// Persistent per-frame watcher. It opens the passphrase dialog on a secret touch gesture
        /// and relays timer ticks and items to DebugWindow.
        /// </summary>
        private class DebugMenuManager : MonoBehaviour
        {
            internal DebugMenuProviderSettings settings;
            internal DebugWindow debugWindow;

            private void Awake()
            {
                debugWindow = new DebugWindow();
                UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
            }

            /// <summary>
            /// The gesture needs at least six touches in one frame. Exactly five must be
            /// stationary, and one must end inside a square of side 60 times the scale factor at
            /// the bottom-left corner, where screen y is 0. At dpi 320 that square is 120 pixels.
            /// </summary>
            private void Update()
            {
                if(Input.touchCount > 5)
                {
                    Debug.Log("DebugMenu Input.touchCount=" + Input.touchCount);

                    var touches = Input.touches;
                    int touchesCount = 0;
                    bool isDebugActive = false;
                    for(int i = 0; i < touches.Length; ++i)
                    {
                        switch(touches[i].phase)
                        {
                            case TouchPhase.Stationary:
                                ++touchesCount;
                                // continue here moves on to the next touch, so stationary touches
                                // are only counted.
                                continue;
                            case TouchPhase.Ended:
                                // Only an ended touch leaves the switch to have its position
                                // tested; Began, Moved and Canceled touches are skipped.
                                break;
                            default:
                                continue;
                        }

                        var touchPosition = touches[i].position;

                        if(touchPosition.x < 60 * ScaleFactor)
                        {
                            if(touches[i].position.y < 60 * ScaleFactor)
                            {
                                isDebugActive = true;
                            }
                        }
                    }

                    if(touchesCount == 5)
                    {
                        if(isDebugActive)
                        {
                            debugWindow.AskForPass(this.gameObject, settings);
                        }
                    }
                }
            }

            public void AddItem(string name, DebugMenuPanelMono panelPrefab)
            {
                debugWindow.AddItem(name, panelPrefab);
            }

            public void OnTimer()
            {
                // Skips work when no menu is open, including after CloseWindow destroyed it.
                if(debugWindow == null || !debugWindow.IsShown)
                {
                    return;
                }

                debugWindow.OnTimer();
            }

            public void Toggle()
            {
                debugWindow.AskForPass(this.gameObject, settings);
            }
        }

        /// <summary>
        /// Builds one uGUI button in code: a top-left anchored RectTransform, an Image, a Button,
        /// minimum layout sizes and a stretched child Text.
        /// </summary>
        private class DebugMenuButton
        {
            private GameObject panelGO;
            internal GameObject goButton;
            internal Button button;
            internal GameObject goText;
            internal Text text;

            public DebugMenuButton(string name, GameObject panelGO)
            {
                this.panelGO = panelGO;

                this.goButton = new UnityEngine.GameObject(name);
                var goButtonRT = this.goButton.AddComponent<RectTransform>();
                goButtonRT.anchorMin = new Vector2(0, 1);
                goButtonRT.anchorMax = new Vector2(0, 1);
                goButtonRT.offsetMin = new Vector2(0, 0);
                goButtonRT.offsetMax = new Vector2(0, 0);
                goButtonRT.anchoredPosition = new Vector2(0, 0);
                goButtonRT.hasChanged = true;

                this.goButton.AddComponent<CanvasRenderer>();
                this.button = this.goButton.AddComponent<Button>();

                var goButtonImage = this.goButton.AddComponent<Image>();
                goButtonImage.type = Image.Type.Sliced;

                var buttonLayout = this.goButton.AddComponent<LayoutElement>();
                // Minimum size scales with density. A scale of 2.0 gives 120 pixels high by 400
                // wide.
                buttonLayout.minHeight = 60*ScaleFactor;
                buttonLayout.minWidth = 200*ScaleFactor;

                this.goText = new UnityEngine.GameObject("Text");
                goText.transform.SetParent(goButton.transform, false);
                var goTextRT=goText.AddComponent<RectTransform>();
                    goTextRT.anchorMin = new Vector2(0,0);
                    goTextRT.anchorMax = new Vector2(1,1);
                    goTextRT.offsetMin = new Vector2(0,0);
                    goTextRT.offsetMax = new Vector2(0,0);
                    goTextRT.anchoredPosition = new Vector2(0,0);
                    goTextRT.hasChanged = true;
                goText.AddComponent<CanvasRenderer>();
                this.text=goText.AddComponent<Text>();
                    this.text.alignment = TextAnchor.MiddleCenter;
                    this.text.text = name;
                    this.text.color = new Color(0, 0, 0, 1);
                    // Loads the OS Arial font at the scaled size each time a button is built.
                    this.text.font = Font.CreateDynamicFontFromOSFont("Arial", FontSize);
            }
        }
    }
}
