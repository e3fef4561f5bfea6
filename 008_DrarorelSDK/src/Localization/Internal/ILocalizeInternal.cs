/*
 * Members a localizable object exposes: its key, a localize callback, and whether it is destroyed.
 */
namespace Drarorel.SDK.Localization.Internal
{
    public interface ILocalizeInternal
    {   
        string GetKey();
        void OnLocalize();
        bool Destroyed { get; }
    }
}
