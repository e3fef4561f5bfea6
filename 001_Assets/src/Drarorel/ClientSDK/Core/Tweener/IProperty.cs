/*
 * Gets and sets a value typed as object, so value types are boxed on every call.
 */
namespace Drarorel.ClientSDK.Core.Tweener
{
	public interface IProperty
	{
		void SetValue(System.Object value);
		System.Object GetValue();
	}
}
