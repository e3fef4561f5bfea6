/*
 * A crash provider that does nothing except mark itself initialized.
 */
namespace Drarorel.ClientSDK.Crasher.Providers
{
    public class DummyProvider : IProvider
    {
        public bool IsInitialized { get; set; }

        public void Initialize()
        {
            IsInitialized = true;
        }

    }
}
