/*
 * Localization text provider settings with nothing beyond the inherited store.
 */
namespace Drarorel.SDK.Providers.Localization
{
    using Drarorel.Providers;

    public class TextProviderSettings : ProviderSettings
    {
    }
}
