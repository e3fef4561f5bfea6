namespace JsonPrettyPrinterPlus.JsonPrettyPrinterInternals.JsonPPStrategies
{
    /// <summary>
    /// Opens an object outside strings: the members go on new, deeper indented lines.
    /// </summary>
    public class OpenBracketStrategy : ICharacterStrategy
    {
        public void ExecutePrintyPrint(JsonPPStrategyContext context)
        {
            if (context.IsInString)
            {
                context.AppendCurrentChar();
                return;
            }

            context.AppendCurrentChar();
            context.EnterScope();
            context.BuildContextIndents();
        }

        public char ForWhichCharacter
        {
            get { return '{'; }
        }
    }
}
