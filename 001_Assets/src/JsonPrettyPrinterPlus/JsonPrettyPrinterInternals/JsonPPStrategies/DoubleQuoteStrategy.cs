namespace JsonPrettyPrinterPlus.JsonPrettyPrinterInternals.JsonPPStrategies
{
    /// <summary>
    /// A double quote starts or ends a string, unless it is escaped or inside a single-quoted
    /// string.
    /// </summary>
    public class DoubleQuoteStrategy : ICharacterStrategy
    {
        public void ExecutePrintyPrint(JsonPPStrategyContext context)
        {
            if (!context.IsInSingleQuoteString && !context.IsEscaped)
            {
                context.IsInDoubleQuoteString = !context.IsInDoubleQuoteString;
            }
            context.AppendCurrentChar();
        }

        public char ForWhichCharacter
        {
            get { return '"'; }
        }
    }
}
