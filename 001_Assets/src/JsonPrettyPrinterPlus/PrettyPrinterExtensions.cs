/*
 * Extension that pretty-prints a JSON string with a new printer and context on every call.
 */
using JsonPrettyPrinterPlus.JsonPrettyPrinterInternals.JsonPPStrategies;
using UnityEngine;
using Drarorel.ClientSDK.Core;

namespace JsonPrettyPrinterPlus
{
    public static class PrettyPrinterExtensions
    {
        public static string PrettyPrintJson(this string unprettyJson)
        {
            var jsonPretyPrinter = new JsonPrettyPrinter(new JsonPrettyPrinterInternals.JsonPPStrategyContext());
            return jsonPretyPrinter.PrettyPrint(unprettyJson);
        }

    }
}
