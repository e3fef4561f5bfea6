/*
 * Declares an empty class with no state or behavior.
 */
using UnityEngine;

public class ViewStateManager
{
	
}
