/*
 * Fallback strategy that appends the current character to the output unchanged.
 */
namespace JsonPrettyPrinterPlus.JsonPrettyPrinterInternals.JsonPPStrategies
{
    using System;
    using UnityEngine;
    using Drarorel.ClientSDK.Core;

    public class DefaultCharacterStrategy : ICharacterStrategy
    {
        public void ExecutePrintyPrint(JsonPPStrategyContext context)
        {
            context.AppendCurrentChar();
        }

        /// <summary>
        /// Reading this always throws, because this strategy is bound to no single character.
        /// </summary>
        public char ForWhichCharacter
        {
            get
            {
                throw new InvalidOperationException("This strategy was not intended for any particular character, so it has no one character");
            }
        }
    }
}
