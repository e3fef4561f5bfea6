namespace Drarorel.DPPE.events

{
/// <summary>
/// Implicit values start at 0 with SphereTrigger.
/// </summary>
public enum EventType



{



SphereTrigger,



SphereSphere,



SphereStatic



}

}
