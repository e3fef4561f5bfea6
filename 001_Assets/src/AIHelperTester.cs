/*
 * Test harness that works out the table's corner pockets for one game type. Each time a flag is
 * ticked, it picks a random integer point, asks the AI helper whether the point is on the table,
 * and if so spawns a cube at that point scaled down by 1000.
 */
using UnityEngine;
using Drarorel.Utilities;
using Drarorel.ClientSDK.Core.Tweener;
using Drarorel.Multiplayer.Game;

public class AIHelperTester : MonoBehaviour
{
	public Vector2 MinTestCorner;
	public Vector2 MaxTestCorner;
	public Vector3 BallsRelativePosition;
	public GameObject Prefab;
	public bool TryPlaceAnObjectRandomly;

	private Drarorel.DPPE.math.Vector2Int minTableCorner;
	private Drarorel.DPPE.math.Vector2Int maxTableCorner;

	void Awake()
	{
		// A zero vector counts as unset, so each corner falls back to ±10000; a corner
		// deliberately set to (0,0) is replaced too.
		if(MinTestCorner == Vector2.zero)
			MinTestCorner = new Vector2(-10000, -10000);
		if(MaxTestCorner == Vector2.zero)
			MaxTestCorner = new Vector2(10000, 10000);

	}

	// Use this for initialization
	void Start ()
	{
		GameType gt = GameType.PocketBilliardPoolEvolution;
		var pockets = AIEnviromentFactory.PoketsFor(gt);
		// Both corners start from the first pocket, whatever its type.
		minTableCorner = maxTableCorner = pockets[0].Position;

		for(int i = 0; i< pockets.Count; ++i)
		{
			if(pockets[i].Type == PocketItem.Table)
			{
				// A pocket replaces a corner only when both coordinates move that way together: a
				// min of (0,0) is kept against (-5,3).
				if(pockets[i].Position.X <= minTableCorner.X && pockets[i].Position.Y <= minTableCorner.Y)
					minTableCorner = pockets[i].Position;
				if(pockets[i].Position.X >= maxTableCorner.X && pockets[i].Position.Y >= maxTableCorner.Y)
					maxTableCorner = pockets[i].Position;			
			}
		}
		Debug.LogWarning("minTableCorner "+ minTableCorner);
		Debug.LogWarning("maxTableCorner "+ maxTableCorner);

		// Overwrites any prefab assigned in the Inspector.
		Prefab = GameObject.CreatePrimitive(PrimitiveType.Cube);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(TryPlaceAnObjectRandomly)
		{
			// The flag is reset first, so one tick places exactly one object.
			TryPlaceAnObjectRandomly = false;
			PlaceAnObjectRandomly();		
		}
	}

	void PlaceAnObjectRandomly()
	{
		int x = RandomUtil.NextInt32((int)MinTestCorner.x, (int)MaxTestCorner.x);
		int y = RandomUtil.NextInt32((int)MinTestCorner.y, (int)MaxTestCorner.y);

		bool isInside = Drarorel.DPPE.ai.AIHelper.IsOnTable(minTableCorner, maxTableCorner, new Drarorel.DPPE.math.Vector2Int(x,y), PocketItem.Table);		

		if(isInside)
		{
			Debug.LogWarning("super.. x: "+ x + "y: "+y);
			// Table units are divided by 1000 for world space, so 1500 becomes 1.5.
			float newX = x/1000.0f;
			float newY = y/1000.0f;
			var go = GameObject.Instantiate(Prefab, new Vector3(newX, 2, newY)+BallsRelativePosition, Quaternion.identity);
		}
		else
			Debug.LogWarning("not on table.. x: "+ x + "y: "+y);
	}
}
