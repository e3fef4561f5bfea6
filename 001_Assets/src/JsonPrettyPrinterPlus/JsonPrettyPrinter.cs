/*
 * Pretty-prints JSON by passing each input character, in order, to a shared strategy context. The
 * context writes to the output. The constructor resets the context and registers one strategy each
 * for braces, square brackets, single and double quotes, comma and colon. It also registers skip
 * strategies for newline, carriage return, tab and space when outside a string. The formatting
 * state lives in the context, not in this class.
 */
using JsonPrettyPrinterPlus.JsonPrettyPrinterInternals;
using JsonPrettyPrinterPlus.JsonPrettyPrinterInternals.JsonPPStrategies;
using System;
using System.Text;
using UnityEngine;
using Drarorel.ClientSDK.Core;

namespace JsonPrettyPrinterPlus
{
    public class JsonPrettyPrinter
    {
        private readonly JsonPPStrategyContext _context;
        
        public JsonPrettyPrinter(JsonPPStrategyContext context)
        {
            _context = context;
            // Reset first so only the strategies registered below are active on the given context.
            _context.ClearStrategies();
            _context.AddCharacterStrategy(new OpenBracketStrategy());
            _context.AddCharacterStrategy(new CloseBracketStrategy());
            _context.AddCharacterStrategy(new OpenSquareBracketStrategy());
            _context.AddCharacterStrategy(new CloseSquareBracketStrategy());
            _context.AddCharacterStrategy(new SingleQuoteStrategy());
            _context.AddCharacterStrategy(new DoubleQuoteStrategy());
            _context.AddCharacterStrategy(new CommaStrategy());
            _context.AddCharacterStrategy(new ColonCharacterStrategy());
            _context.AddCharacterStrategy(new SkipWhileNotInStringStrategy('\n'));
            _context.AddCharacterStrategy(new SkipWhileNotInStringStrategy('\r'));
            _context.AddCharacterStrategy(new SkipWhileNotInStringStrategy('\t'));
            _context.AddCharacterStrategy(new SkipWhileNotInStringStrategy(' '));
        }

        public string PrettyPrint(string inputString)
        {
            // Empty or whitespace-only input yields an empty string; a null input throws on Trim.
            if (inputString.Trim() == string.Empty)
                return string.Empty;
            var input = new StringBuilder(inputString);
            var output = new StringBuilder();

            PrettyPrintCharacter(input, output);

            return output.ToString();
        }

        private void PrettyPrintCharacter(StringBuilder input, StringBuilder output)
        {

            // Walks the input strictly left to right; the context appends to the output for each
            // character.
            for (var lookAheadIndex = 0; lookAheadIndex < input.Length; lookAheadIndex++)
            {
                _context.PrettyPrintCharacter(input[lookAheadIndex], output);
            }
        }
    }
}
