/*
 * Two collider shapes: Circle, valued 0, and Line, valued 1.
 */
namespace Drarorel.DPPE.colliders

{
public enum ColliderType



{



Circle,



Line



}

}
