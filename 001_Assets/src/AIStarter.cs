/*
 * Bootstraps a local AI table scene on start. It hands the scene's GUI, pop-up and canvas objects
 * to the shared Pool.UI, builds the model with physics and a NineBall match, then creates the
 * table view and the AI GUI.
 */
using Assets.Scripts.Pool;
using Drarorel.Multiplayer.Game;
using UnityEngine;

public class AIStarter : MonoBehaviour {

    [SerializeField]
    private GameObject GuiParent;

    [SerializeField]
    private GameObject MainCanvas;

    [SerializeField]
    private GameObject PopUpParent;
    
    private void Start() {
        Assets.Scripts.Pool.Pool.UI.GuiParent = GuiParent;
        Assets.Scripts.Pool.Pool.UI.PopUpParent = PopUpParent;
        Assets.Scripts.Pool.Pool.UI.MainCanvas = MainCanvas;
        new UI.EventsHandler();

        // Pool.Model.Match must be set here, because AIHelper reads its GameType to pick the
        // pocket layout.
        Assets.Scripts.Pool.Pool.Model = new ModelLocator();
        Assets.Scripts.Pool.Pool.Model.Physics = new Assets.Scripts.Pool.Physics.PhysicsOwner();
        Assets.Scripts.Pool.Pool.Model.Match = new Drarorel.Multiplayer.Matches.Match(GameType.NineBall,
            "~"
            );

        Assets.Scripts.Pool.Pool.UI.CreateCustomView<TableMediator>(null, "Table");
        Assets.Scripts.Pool.Pool.UI.CreateUI<AIGuiMediator>();
    }
}
