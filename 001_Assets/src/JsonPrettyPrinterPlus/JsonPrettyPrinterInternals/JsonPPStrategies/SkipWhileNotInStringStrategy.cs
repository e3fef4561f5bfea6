namespace JsonPrettyPrinterPlus.JsonPrettyPrinterInternals.JsonPPStrategies
{
    /// <summary>
    /// Drops its character (white space of the input) outside strings; the printer lays the text
    /// out anew.
    /// </summary>
    public class SkipWhileNotInStringStrategy : ICharacterStrategy
    {
        private readonly char character;

        public SkipWhileNotInStringStrategy(char character)
        {
            this.character = character;
        }

        public void ExecutePrintyPrint(JsonPPStrategyContext context)
        {
            if (context.IsInString)
            {
                context.AppendCurrentChar();
            }
        }

        public char ForWhichCharacter
        {
            get { return character; }
        }
    }
}
