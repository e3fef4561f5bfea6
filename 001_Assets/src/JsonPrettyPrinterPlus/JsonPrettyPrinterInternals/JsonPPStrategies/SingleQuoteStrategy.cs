namespace JsonPrettyPrinterPlus.JsonPrettyPrinterInternals.JsonPPStrategies
{
    /// <summary>
    /// A single quote starts or ends a string, unless it is escaped or inside a double-quoted
    /// string.
    /// </summary>
    public class SingleQuoteStrategy : ICharacterStrategy
    {
        public void ExecutePrintyPrint(JsonPPStrategyContext context)
        {
            if (!context.IsInDoubleQuoteString && !context.IsEscaped)
            {
                context.IsInSingleQuoteString = !context.IsInSingleQuoteString;
            }
            context.AppendCurrentChar();
        }

        public char ForWhichCharacter
        {
            get { return '\''; }
        }
    }
}
