/*
 * Defines the data a tween runs on and the adapters that let it write one float into an object. A
 * PropertyChange pairs an IProperty with a start value and a target value; the tween engine
 * computes each value and calls SetValue. Adapters cover reflected fields and properties, a single
 * field inside a struct-valued property, material colors, rotations and plain callbacks.
 * TweenerHelper builds change lists for common moves, scales, rotations and tints, then hands them
 * to Tweener.ObjectTo, which attaches or reuses a Tweener component on the target object.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using UnityEngine;
using UnityEngine.UI;

namespace Drarorel.ClientSDK.Core.Tweener
{
	/// <summary>
	/// One running tween. All of its changes share this duration and startTime, which use the time
	/// units of whichever tweener reads them.
	/// </summary>
	public class AbstractTweenRecord
	{
		public List<PropertyChange> changes;
		public int duration;
		public int startTime;

		public System.Action<object> callback;
	}

	////parameters needed to change certain property from start to end value
	public class PropertyChange
	{
		public IProperty property;
		
		public float startValue;
		public float targetValue;
		
		/// <summary>
		/// Tweener.Update reads this to reshape progress before interpolating. IntTweener ignores
		/// it.
		/// </summary>
		public Easing easingType;
	}
	
	public class CenteredPropertyChange : PropertyChange
	{
		public float blendRegionFrom;
		public float blendRegionTo;
	}

	//generic abstract property
	public class CustomProperty : IProperty
	{
		readonly System.Action<float> _onUpdate;

		public CustomProperty(System.Action<float> onUpdate)
		{
			_onUpdate = onUpdate;
		}

		/// <summary>
		/// The boxed value must be a float and is passed unchanged to the callback. GetValue
		/// returns null, so the start value has to come from the caller, as CustomUpdate does with
		/// its from argument.
		/// </summary>
		public void SetValue(object value)
		{
			_onUpdate((float) value);
		}

		public object GetValue()
		{
			return null;
		}
	}

	//quaternion rotation property
	public class QuaternionRotationProperty : IProperty
	{
		public FieldInfo rotationAxisProperty;
		private Transform transform;

		/// <summary>
		/// Captured once in the constructor, so the property must be created when the tween starts.
		/// The value set later is the number of degrees turned from this pose toward to.
		/// </summary>
		private Quaternion from;
		private Quaternion to;

		public QuaternionRotationProperty(GameObject go, Quaternion to)
		{
			this.transform = go.transform;
			// The start pose is read as world rotation and applied as world rotation.
			this.from = go.transform.rotation;
			this.to = to;
		}

		public void SetValue(object value)
		{
			// RotateTowards stops at to, so values larger than the angle between the poses stay
			// there. For poses 90 degrees apart, a value of 45 gives the halfway rotation.
			this.transform.rotation = Quaternion.RotateTowards(from, to, (float) value);
		}

		public object GetValue()
		{
			// Always 0, which matches the start value that Rotate gives this property.
			return 0;
		}
	}

	//quaternion axis rotation property
	public class QuaternionAxisRotationProperty : IProperty
	{
		public FieldInfo rotationAxisProperty;
		private Transform transform;

		private Vector3 axis;

		public QuaternionAxisRotationProperty(GameObject go, Vector3 axis)
		{
			this.transform = go.transform;
			this.axis = axis;
		}

		/// <summary>
		/// Replaces the whole local rotation with a turn about this one axis, so rotation about
		/// other axes is not kept. A value of 90 with the up axis gives 90 degrees about y only.
		/// </summary>
		public void SetValue(object value)
		{
			//this method requieres 0 to 360 degree values
			this.transform.localRotation = Quaternion.AngleAxis((float) value, axis);
		}

		public object GetValue()
		{
			return 0;
		}
	}

	//UI/Graphic/3D property
	public class ColorProperty : IProperty
	{
		protected Material mat;
		/// <summary>
		/// startColor is read when the property is built, so the blend starts from the color the
		/// material had then. A value of 0.5 gives the midpoint between that color and endColor.
		/// </summary>
		protected Color startColor;
		protected Color endColor;

		public ColorProperty(Material mat, Color endColor)
		{
			this.mat = mat;
			this.startColor = mat.color;
			this.endColor = endColor;
		}

		public void SetValue(object value)
		{
			mat.color = Color.Lerp(startColor, endColor, (float) value);
		}

		public object GetValue()
		{
			return mat.color;
		}
	}

	//generic struct property (ie: transform.position.x)
	public class StructProperty : IProperty
	{
		public IProperty objectProperty;
		public FieldInfo structFieldProperty;

		public StructProperty(IProperty objectProperty, FieldInfo structFieldProperty, object instance)
		{
			this.objectProperty = objectProperty;
			this.structFieldProperty = structFieldProperty;
		}

		/// <summary>
		/// Struct values come back as boxed copies, so the field is set on the boxed copy and the
		/// whole struct is written back. For position (1,2,3) and a value of 5 on x, the box
		/// becomes (5,2,3) and is then assigned to position.
		/// </summary>
		public void SetValue(object value)
		{
			var structInstance = objectProperty.GetValue ();
			structFieldProperty.SetValue(structInstance, value);
			objectProperty.SetValue (structInstance);
		}

		public object GetValue()
		{
			var structInstance = objectProperty.GetValue();
			return structFieldProperty.GetValue(structInstance);
		}
	}


	////class property that holds field
	public class FieldProperty : IProperty
	{
		public FieldInfo fieldInfo;
		private object instance;

		/// <summary>
		/// Wraps a reflected field on one instance. Values are read and written as boxed objects,
		/// so their types must fit the field.
		/// </summary>
		public FieldProperty (FieldInfo fieldInfo, object instance)
		{
			this.fieldInfo = fieldInfo;
			this.instance = instance;
		}

		public void SetValue(object value)
		{
			fieldInfo.SetValue(instance, value);
		}

		public object GetValue()
		{
			return fieldInfo.GetValue(instance);
		}
	}


	////class property that holds property
    public class Property : IProperty
    {
        public PropertyInfo properyInfo;
        private object instance;

        public Property(PropertyInfo properyInfo, object instance)
        {
            this.properyInfo = properyInfo;
            this.instance = instance;
        }

        /// <summary>
        /// Looks for a public property first and falls back to a public field with the same name;
        /// the name must match one of them.
        /// </summary>
        public static IProperty GetProperty(object o, string propertyName)
        {
            var type = o.GetType();
            var property = type.GetProperty(propertyName);
            
            if(property != null)
            {
                return new Property(property, o);
            }
            
            return new FieldProperty(type.GetField(propertyName), o);
        }

        //helper method for retriving struct properties (ie: transform.position.x)
        public static IProperty GetProperty(object o, string propertyName, string structFieldName)
        {
            var property = GetProperty(o, propertyName);
            // The current value is read only to find its runtime type, such as Vector3, whose
            // public field is then looked up by name.
            var instance = property.GetValue();
            return new StructProperty(property, instance.GetType().GetField(structFieldName), o);
        }

        public void SetValue(object value)
        {
            properyInfo.SetValue(instance, value, null);
        }

        public object GetValue()
        {
            return properyInfo.GetValue(instance, null);
        }
    }

    /// <summary>
    /// Each helper captures start values from the object when it is called and returns the object's
    /// Tweener, which applies the changes from its next Update on.
    /// </summary>
    public static class TweenerHelper
    {
        //translate x,y (2D world position with z = 0)
        public static Tweener Translate2d(GameObject mb, float targetX, float targetY, int duration, System.Action<object> onEnd = null)
        {
            // Only x and y get changes. Each one writes the full position back with the other
            // components read fresh, so z keeps its current value and the x and y changes don't
            // overwrite each other.
            var changes = new List<PropertyChange>();
            Vector3 startPosition = mb.gameObject.transform.position;
            changes.Add(new PropertyChange()
            {
                property = Property.GetProperty(mb.transform, "position", "x"),
                startValue = startPosition.x,
                targetValue = targetX,
            });
            changes.Add(new PropertyChange()
            {
                property = Property.GetProperty(mb.transform, "position", "y"),
                startValue = startPosition.y,
                targetValue = targetY,
            });

            return Tweener.ObjectTo(mb, changes, duration, onEnd);
        }

        //translate x,y,z (3D world position)
        public static Tweener Translate3d(GameObject mb, float targetX, float targetY, float targetZ, int duration, System.Action<object> onEnd = null)
        {
            var changes = new List<PropertyChange>();
            Vector3 startPosition = mb.gameObject.transform.position;
            changes.Add(new PropertyChange()
            {
                property = Property.GetProperty(mb.transform, "position", "x"),
                startValue = startPosition.x,
                targetValue = targetX,
            });
            changes.Add(new PropertyChange()
            {
                property = Property.GetProperty(mb.transform, "position", "y"),
                startValue = startPosition.y,
                targetValue = targetY,
            });
            changes.Add(new PropertyChange()
            {
                property = Property.GetProperty(mb.transform, "position", "z"),
                startValue = startPosition.z,
                targetValue = targetZ,
            });

            return Tweener.ObjectTo(mb, changes, duration, onEnd);
        }

        //generic tween that enables method Callback when change is made in tween
        public static Tweener CustomUpdate(this GameObject mb, System.Action<float> onUpdate, float from, float to, int duration,
            System.Action<object> onEnd = null, Easing easing = Easing.Linear)
        {
            // An extension method. onUpdate receives each eased value between from and to, ending
            // at to when the tween finishes.
            var changes = new List<PropertyChange>();
            changes.Add(new PropertyChange()
            {
                property = new CustomProperty(onUpdate),
                startValue = from,
                targetValue = to,
                easingType = easing
            });
            return Tweener.ObjectTo(mb, changes, duration, onEnd);
        }

        //rotate to destination using axis and angle
        public static Tweener Rotate(GameObject mb, Quaternion to, int duration, System.Action<object> onEnd = null)
        {
            // Progress is measured in degrees turned: the start is 0 and the target is the angle
            // between the current world rotation and to.
            var changes = new List<PropertyChange>();
            changes.Add(new PropertyChange()
            {
                property = new QuaternionRotationProperty(mb, to),
                startValue = 0,
                targetValue = Quaternion.Angle(mb.transform.rotation, to),
            });
            return Tweener.ObjectTo(mb, changes, duration, onEnd);
        }

        //rotate y (ie: --face to angle 50)-- ie. RotateY(50,1f) will rotate along Y axis
        public static Tweener RotateY(GameObject mb, float target, int duration, System.Action<object> onEnd = null, Easing easing = Easing.Linear)
        {
            var changes = new List<PropertyChange>();
            // The start angle comes from the world euler y, which lies between 0 and 360. Each
            // step replaces the local rotation with a turn about the up axis only.
            var startrotation = mb.gameObject.transform.rotation;
            changes.Add(new PropertyChange()
            {
                property = new QuaternionAxisRotationProperty(mb, Vector3.up),
                startValue = startrotation.eulerAngles.y,
                targetValue = target,
                easingType = easing
            });
            return Tweener.ObjectTo(mb, changes, duration, onEnd);
        }

        //rotate z (ie: --face to angle 50)-- ie. RotateZ(50,1f) will rotate along Z axis
        public static Tweener RotateZ(GameObject mb, float target, int duration, System.Action<object> onEnd = null)
        {
            // Works like RotateY but about the forward axis, and takes no easing argument.
            var changes = new List<PropertyChange>();
            var startrotation = mb.gameObject.transform.rotation;
            changes.Add(new PropertyChange()
            {
                property = new QuaternionAxisRotationProperty(mb, Vector3.forward),
                startValue = startrotation.eulerAngles.z,
                targetValue = target,
            });
            return Tweener.ObjectTo(mb, changes, duration, onEnd);
        }

        //scale object - ie. (Scale(gameObject, 1f, -1f, 1f, 1f )) will scale object x to 1, y to -1, 
        public static Tweener Scale(GameObject mb, int duration,
            float targetScaleX = 1, float targetScaleY = 1, float targetScaleZ = 1, System.Action<object> onEnd = null)
        {
            var changes = new List<PropertyChange>();

            // Scale is local. Each axis is a separate change, so each read and write of localScale
            // sees the latest value.
            var scale = mb.gameObject.transform.localScale;
            var start = scale.x;

            changes.Add(new PropertyChange()
            {
                property = Property.GetProperty(mb.transform, "localScale", "x"),
                startValue = start,
                targetValue = targetScaleX,
            });
            changes.Add(new PropertyChange()
            {
                property = Property.GetProperty(mb.transform, "localScale", "y"),
                startValue = scale.y,
                targetValue = targetScaleY,
            });
            changes.Add(new PropertyChange()
            {
                property = Property.GetProperty(mb.transform, "localScale", "z"),
                startValue = scale.z,
                targetValue = targetScaleZ,
            });

            return Tweener.ObjectTo(mb, changes, duration, onEnd);
        }

        //tint color of SpriteRenderer
        public static Tweener Tint(SpriteRenderer mb, int duration, Color targetColor, System.Action<object> onEnd = null)
        {
            // Renderer.material gives the renderer its own material instance, so other sprites
            // that share the material are not tinted. The change runs a blend from 0 to 1.
            var changes = new List<PropertyChange>();
            changes.Add(new PropertyChange()
            {
                property = new ColorProperty(mb.material, targetColor),
                startValue = 0,
                targetValue = 1,
            });
            return Tweener.ObjectTo(mb.gameObject, changes, duration, onEnd);
        }

        //tint color of image
        public static Tweener Tint(Image mb, int duration, Color targetColor, System.Action<object> onEnd = null)
        {
            // Blends Image.color itself rather than a material, starting from the color the image
            // has at the time of the call.
            var changes = new List<PropertyChange>();
            var startColor = mb.color;
            changes.Add(new PropertyChange()
            {
                property = new CustomProperty(t => mb.color = Color.Lerp(startColor, targetColor, t)),
                startValue = 0,
                targetValue = 1,
            });
            return Tweener.ObjectTo(mb.gameObject, changes, duration, onEnd);
        }
    }

	
}
