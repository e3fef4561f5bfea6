/*
 * Builds selection buttons for one avatar tab. After init and on each enable it destroys the
 * previous buttons, then creates one labelled button per shape and per material listed for the tab
 * index. Clicks raise OnShapeChoosen or OnMaterialChoosen with the item's name. The tab index
 * doubles as both the shape type and the material type.
 */
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool;
using static Drarorel.Multiplayer.Users.PoolAvatar;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AvatarsShapeTabMediator : TabMediator
{

    [SerializeField]
    private GameObject ShapePreviewPrefab;

    [SerializeField]
    private GameObject MaterialPreviewPrefab;

    private GameObject ShapesParent;
    private GameObject MaterialsParent;
    private List<GameObject> buttons;

    public event Action<string, MaterialTypes> OnMaterialChoosen;
    public event Action<string> OnShapeChoosen;

    protected override void OnInit()
    {
        ShapesParent = GetChildGameObject("ShapesParent");
        MaterialsParent = GetChildGameObject("MaterialsParent");

        OnEnable();
        base.OnInit();
    }

    void OnEnable()
    {
        // Skips building before initialization, since the parent objects have not yet been looked
        // up.
        if (!inited)
            return;
        
        var shapes = GetShapesByTabIndex(this.TabIndex);
        var materials = GetMaterialsByTabIndex(this.TabIndex);

        // Buttons are rebuilt on every enable, so the old ones are destroyed first to keep them
        // from piling up.
        if (buttons != null)
            foreach (var button in buttons)
                Destroy(button);

        buttons = new List<GameObject>();
        if (shapes != null)
            foreach (var shape in shapes)
            {
                var gameobj = InstantiateChild(ShapePreviewPrefab, ShapesParent != null ? ShapesParent.transform : null);
                gameobj.GetComponentInChildren<Text>().text = shape.name;
                // Each listener captures its own copy of the name.
                var shapeId = shape.name;
                AttachButtonListener(gameobj, () => OnShapeSelected(shapeId));
                buttons.Add(gameobj);
            }

        if (materials != null)
            foreach (var material in materials)
            {

                var gameobj = InstantiateChild(MaterialPreviewPrefab, MaterialsParent.transform);
                gameobj.GetComponentInChildren<Text>().text = material.name;

                var matName = material.name;
                AttachButtonListener(gameobj, () => OnMatSelectedSelected(matName));

                buttons.Add(gameobj);
            }
    }


    void OnMatSelectedSelected(string matId)
    {
        // The tab index is cast to the material type, so tab order has to match MaterialTypes.
        OnMaterialChoosen(matId, (MaterialTypes)this.TabIndex);
    }

    public void OnShapeSelected(string ShapeId)
    {
        Debug.Log(ShapeId);
        OnShapeChoosen(ShapeId);
    }

    private List<GameObject> GetShapesByTabIndex(int index)
    {
        // Tabs at index 8 and above have no shape list and show only materials.
        if (index < 8)
            return Pool.Defs.AvatarViewDef.Shapes[(ShapeTypes)index];
        else
            return null;
    }

    private List<Material> GetMaterialsByTabIndex(int index)
    {
        return Pool.Defs.AvatarViewDef.Materials[(MaterialTypes)index];
    }

}
