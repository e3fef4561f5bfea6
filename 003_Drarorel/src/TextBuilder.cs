/*
 * Wraps a StringBuilder in a poolable object whose methods forward to it and return this for
 * chaining. On Dispose the instance goes back to InstanceProvider. One whose text length exceeds
 * MaxReusableCapacity is removed, while smaller ones are released for reuse. Reset empties the
 * text but keeps the grown capacity. Free drops the inner builder, after which any member that
 * touches it throws NullReferenceException.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using Drarorel.Runtime;
using Drarorel.Utilities;

namespace Drarorel
{
    public sealed class TextBuilder : Poolable
    {
        /// <summary>
        /// Created in the constructor and set to null only by Free.
        /// </summary>
        StringBuilder builder;

        /// <summary>
        /// 1024 * 1000 = 1,024,000. It is compared with the text Length in chars, not with Capacity
        /// or a byte count.
        /// </summary>
        internal static int MaxReusableCapacity = 1024 * 1000/*1MB*/;
        internal static int DefaultCapacity = 1024/*1KB*/;

        public TextBuilder()
        {
            // Starts at 1024 chars, and StringBuilder grows past this as needed.
            this.builder = new StringBuilder(DefaultCapacity);
        }

        public override int Capacity
        {
            get { return this.builder.Capacity; }
            // Capacity cannot be set from outside; the inner StringBuilder manages it.
            set { throw ExceptionUtil.CreateNotSupported(this); }
        }

        public char this[int index]
        {
            get { return this.builder[index]; ; }
            set { this.builder[index] = value; }
        }

        public int Length
        {
            get { return this.builder.Length; }
            // Setting a smaller Length cuts the text, and a larger one pads it with null chars, as
            // StringBuilder does.
            set { this.builder.Length = value; }
        }

        public int MaxCapacity
        {
            get { return this.builder.MaxCapacity; }
        }

        public override void Dispose()
        {
            // The check uses the length at disposal time. A builder that grew large but was
            // cleared before Dispose is therefore still released for reuse.
            if (this.builder.Length > MaxReusableCapacity)
            {
                InstanceProvider.Remove(this);
            }
            else
            {
                InstanceProvider.Release(this);
            }
        }

        public override void Reset()
        {
            // Clears the text only; the capacity the builder reached stays.
            this.Length = 0;
        }

        public override void Free()
        {
            // After this, every member that uses the builder throws NullReferenceException.
            this.builder = null;
        }

        public TextBuilder Append(bool value)
        {
            this.builder.Append(value);
            return this;
        }

        public TextBuilder Append(byte value)
        {
            this.builder.Append(value);
            return this;
        }

        public TextBuilder Append(char value)
        {
            this.builder.Append(value);
            return this;
        }

        public TextBuilder Append(decimal value)
        {
            this.builder.Append(value);
            return this;
        }

        public TextBuilder Append(double value)
        {
            this.builder.Append(value);
            return this;
        }

        public TextBuilder Append(short value)
        {
            this.builder.Append(value);
            return this;
        }

        public TextBuilder Append(int value)
        {
            this.builder.Append(value);
            return this;
        }

        public TextBuilder Append(long value)
        {
            this.builder.Append(value);
            return this;
        }

        public TextBuilder Append(object value)
        {
            this.builder.Append(value);
            return this;
        }

        public TextBuilder Append(float value)
        {
            this.builder.Append(value);
            return this;
        }

        public TextBuilder Append(string value)
        {
            this.builder.Append(value);
            return this;
        }

        public TextBuilder Append(char[] value)
        {
            this.builder.Append(value);
            return this;
        }

        public TextBuilder Append(char value, int repeatCount)
        {
            this.builder.Append(value, repeatCount);
            return this;
        }

        public TextBuilder Append(char[] value, int startIndex, int charCount)
        {
            this.builder.Append(value, startIndex, charCount);
            return this;
        }

        public TextBuilder Append(string value, int startIndex, int count = -1)
        {
            // A count of -1 means the rest of value, so Append("hello", 2) appends "llo". In that
            // case a null value throws at value.Length.
            this.builder.Append(value, startIndex, count != -1 ? count : value.Length - startIndex);
            return this;
        }

        public TextBuilder AppendFormat(CultureInfo culture, string format, params object[] args)
        {
            this.builder.AppendFormat(culture, format, args);
            return this;
        }

        public TextBuilder AppendFormat(string format, params object[] args)
        {
            this.builder.AppendFormat(format, args);
            return this;
        }

        public TextBuilder AppendFormat(string format, object arg0)
        {
            this.builder.AppendFormat(format, arg0);
            return this;
        }

        public TextBuilder AppendFormat(string format, object arg0, object arg1)
        {
            this.builder.AppendFormat(format, arg0, arg1);
            return this;
        }

        public TextBuilder AppendFormat(string format, object arg0, object arg1, object arg2)
        {
            this.builder.AppendFormat(format, arg0, arg1, arg2);
            return this;
        }

        public TextBuilder AppendLine()
        {
            this.builder.AppendLine();
            return this;
        }

        public TextBuilder AppendLine(string value)
        {
            this.builder.AppendLine(value);
            return this;
        }

        public int IndexOf(char c)
        {
            // Linear scan from the start. It returns the first match or -1.
            for (int i = 0; i < this.builder.Length; i++)
            {
                if (this.builder[i] == c)
                {
                    return i;
                }
            }
            return -1;
        }

        public int IndexOfAny(char[] chars)
        {
            if (chars == null)
            {
                // A null set of chars is rejected before the scan.
                throw new ArgumentNullException("chars");
            }
            for (int i = 0; i < this.builder.Length; i++)
            {
                // Each text char is looked up in chars, so the cost is the text length times the
                // length of chars.
                if (Array.IndexOf(chars, this.builder[i]) != -1)
                {
                    return i;
                }
            }
            return -1;
        }

        public void Clear()
        {
            // Does the same as Reset: drops the text and keeps the capacity.
            this.builder.Length = 0;
        }

        public TextBuilder Insert(int index, char value)
        {
            this.builder.Insert(index, value);
            return this;
        }

        public TextBuilder Insert(int index, string value)
        {
            this.builder.Insert(index, value);
            return this;
        }

        public TextBuilder Remove(int startIndex, int length)
        {
            this.builder.Remove(startIndex, length);
            return this;
        }

        public TextBuilder Replace(string oldValue, string newValue)
        {
            this.builder.Replace(oldValue, newValue);
            return this;
        }

        [DebuggerStepThrough()]
        public override string ToString()
        {
            return this.builder.ToString();
        }

        public string ToString(int startIndex, int length)
        {
            return this.builder.ToString(startIndex, length);
        }
        [DebuggerStepThrough()]
        public StringBuilder ToStringBuilder()
        {
            // Returns the live inner builder, not a copy, so edits through it change this
            // instance's text.
            return this.builder;
        }
    }
}
