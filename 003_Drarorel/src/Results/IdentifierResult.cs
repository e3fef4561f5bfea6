/*
 * Struct wrapping a single Identifier, written and read under the name value. The default struct
 * instance holds the default Identifier.
 */
using Drarorel.Serialization;

using System;

// ReSharper disable once CheckNamespace
namespace Drarorel.Results
{
    [Serializable]
    public struct IdentifierResult : ISerializable
    {
        private Identifier value;

        public IdentifierResult(Identifier value)
        {
            this.value = value;
        }

        public Identifier Value { get { return this.value; } }

        public void Serialize(Builder builder) { builder.Write("value", this.value); }

        public void Deserialize(Parser parser) { this.value = parser.ReadIdentifier("value"); }
    }
}
