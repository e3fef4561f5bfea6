/*
 * Struct wrapping one string, written and read under the name value; the default instance holds
 * null.
 */
using Drarorel.Serialization;

using System;

// ReSharper disable once CheckNamespace
namespace Drarorel.Results
{
    [Serializable]
    public struct StringResult : ISerializable
    {
        private string value;

        public StringResult(string value)
        {
            this.value = value;
        }

        public string Value { get { return this.value; } }

        public void Serialize(Builder builder) { builder.Write("value", this.value); }

        public void Deserialize(Parser parser) { this.value = parser.ReadString("value"); }
    }
}
