namespace JsonPrettyPrinterPlus.JsonPrettyPrinterInternals.JsonPPStrategies
{
    /// <summary>
    /// Outside strings, a name and its value are set apart by one space.
    /// </summary>
    public class ColonCharacterStrategy : ICharacterStrategy
    {
        public void ExecutePrintyPrint(JsonPPStrategyContext context)
        {
            if (context.IsInString)
            {
                context.AppendCurrentChar();
                return;
            }

            context.AppendText(": ");
        }

        public char ForWhichCharacter
        {
            get { return ':'; }
        }
    }
}
