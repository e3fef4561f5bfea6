/*
 * Strategy bound to the one character in ForWhichCharacter, which acts on a JsonPPStrategyContext
 * in ExecutePrintyPrint.
 */
namespace JsonPrettyPrinterPlus.JsonPrettyPrinterInternals
{
    public interface ICharacterStrategy
    {
        char ForWhichCharacter { get; }

        void ExecutePrintyPrint(JsonPPStrategyContext context);
    }
}
