/*
 * Data record for one table pocket: its integer position and its opening kind.
 */
using System;
using Drarorel.DPPE.math;
using UnityEngine;

public class AIPocket
{
    public enum PocketType
    {
      Corner90,
      Horisontal,
      Vertical
    }

    public Vector2Int Position;
    public PocketType Type;
	
	public AIPocket()
	{
	}
	
}
