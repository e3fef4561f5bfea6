namespace Drarorel.DPPE.events

{
/// <summary>
/// Implicit values start at 0 with SphereTrigger.
/// </summary>
public enum EventType



{



SphereTrigger,



SphereSphere,



SphereStatic,

// Other names the game uses for these events: a ball entering a pocket, a ball hitting a ball,
// a ball hitting a cushion.
ET_POCKET = SphereTrigger,

ET_BALL = SphereSphere,

ET_CUSHION = SphereStatic,

/// <summary>
/// The aim line's first contact is a ball, which may be of the wrong group.
/// </summary>
WARNING = SphereSphere,

/// <summary>
/// The aim line runs the cue ball into a pocket.
/// </summary>
ERROR = SphereTrigger

}

}
