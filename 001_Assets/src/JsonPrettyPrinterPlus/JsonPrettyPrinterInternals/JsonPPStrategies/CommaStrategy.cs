namespace JsonPrettyPrinterPlus.JsonPrettyPrinterInternals.JsonPPStrategies
{
    /// <summary>
    /// Outside strings, the next member or item starts on a new line.
    /// </summary>
    public class CommaStrategy : ICharacterStrategy
    {
        public void ExecutePrintyPrint(JsonPPStrategyContext context)
        {
            if (context.IsInString)
            {
                context.AppendCurrentChar();
                return;
            }

            context.AppendCurrentChar();
            context.BuildContextIndents();
        }

        public char ForWhichCharacter
        {
            get { return ','; }
        }
    }
}
