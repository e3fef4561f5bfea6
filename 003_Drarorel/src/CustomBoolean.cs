/*
 * Holds a three-state boolean (undefined, true or false) in a serializable struct that can be read
 * as a plain bool, as a nullable bool, or through per-state checks. A default value is undefined
 * because Undefined is the enum's zero member. The constructor and the Value setter only ever set
 * True or False, so NullableValue, given null, is the way back to undefined.
 */
#region Using directives

using System;

#endregion

namespace Drarorel {
    [Serializable]
    public struct CustomBoolean {
        /// <summary>
        /// Undefined must stay the first member so that default(CustomBoolean) reads as undefined.
        /// </summary>
        private enum State : short { Undefined, True, False }
        private State value;

        public CustomBoolean(bool value) {
            this.value = value ? State.True : State.False;
        }

        public bool IsUndefined {
            get { return value == State.Undefined; }
        }

        public bool IsTrue {
            get { return value == State.True; }
        }

        public bool IsFalse {
            get { return value == State.False; }
        }

        public bool? NullableValue {
            get {
                if (value == State.Undefined)
                    return null;
                return (value == State.True) ? true : false;
            }
            set {
                if (value.HasValue) {
                    if (value.Value) {
                        this.value = State.True;
                    } else {
                        this.value = State.False;
                    }
                } else {
                    this.value = State.Undefined;
                }
            }
        }

        public bool Value {
            get { 
                // Undefined reads as false here, so callers that must tell the two apart use
                // IsUndefined or NullableValue.
                if (value == State.Undefined)
                    return false;
                return (value == State.True) ? true : false;
            }
            set {
                if (value) {
                    this.value = State.True;
                } else {
                    this.value = State.False;
                }
            }
        }
    }
}
