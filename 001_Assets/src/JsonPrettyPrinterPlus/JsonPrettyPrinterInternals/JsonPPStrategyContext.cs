namespace JsonPrettyPrinterPlus.JsonPrettyPrinterInternals
{
    using System.Collections.Generic;
    using System.Text;
    using JsonPrettyPrinterPlus.JsonPrettyPrinterInternals.JsonPPStrategies;

    /// <summary>
    /// Carries the printing state (the current character, the output, the indent and whether the
    /// text is inside a quoted string) and hands each character to the strategy registered for
    /// it, or copies it when none is.
    /// </summary>
    public class JsonPPStrategyContext
    {
        private const string Indent = "    ";

        private readonly Dictionary<char, ICharacterStrategy> strategies = new Dictionary<char, ICharacterStrategy>();
        private readonly ICharacterStrategy defaultStrategy = new DefaultCharacterStrategy();

        private char currentCharacter;
        private StringBuilder outputBuilder;
        private int indentLevel;
        private bool escaped;

        /// <summary>
        /// Inside a string in double quotes.
        /// </summary>
        public bool IsInDoubleQuoteString { get; set; }

        /// <summary>
        /// Inside a string in single quotes.
        /// </summary>
        public bool IsInSingleQuoteString { get; set; }

        public bool IsInString
        {
            get { return IsInDoubleQuoteString || IsInSingleQuoteString; }
        }

        /// <summary>
        /// The current character follows a backslash inside a string.
        /// </summary>
        public bool IsEscaped
        {
            get { return escaped; }
        }

        public char CurrentCharacter
        {
            get { return currentCharacter; }
        }

        public void ClearStrategies()
        {
            strategies.Clear();
        }

        /// <summary>
        /// A later strategy for the same character replaces the earlier one.
        /// </summary>
        public void AddCharacterStrategy(ICharacterStrategy strategy)
        {
            strategies[strategy.ForWhichCharacter] = strategy;
        }

        public void PrettyPrintCharacter(char character, StringBuilder output)
        {
            currentCharacter = character;
            outputBuilder = output;

            ICharacterStrategy strategy;
            if (!strategies.TryGetValue(character, out strategy))
            {
                strategy = defaultStrategy;
            }
            strategy.ExecutePrintyPrint(this);

            escaped = IsInString && character == '\\' && !escaped;
        }

        public void AppendCurrentChar()
        {
            outputBuilder.Append(currentCharacter);
        }

        public void AppendText(string text)
        {
            outputBuilder.Append(text);
        }

        /// <summary>
        /// Starts a new line at the current indent.
        /// </summary>
        public void BuildContextIndents()
        {
            outputBuilder.Append('\n');
            for (int i = 0; i < indentLevel; i++)
            {
                outputBuilder.Append(Indent);
            }
        }

        public void EnterScope()
        {
            indentLevel++;
        }

        public void CloseCurrentScope()
        {
            if (indentLevel > 0)
            {
                indentLevel--;
            }
        }
    }
}
