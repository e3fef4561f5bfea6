/*
 * A response envelope that holds headers, an error and a result object. It is written as an error
 * field followed by a result field, whose writer depends on the result's runtime type. The base
 * class can only serialize. ServiceResponse<T> adds a typed view of the same result field and can
 * also read a response back.
 */
using Drarorel.Collections;
using Drarorel.Serialization;

namespace Drarorel.Runtime.Services
{
    public class ServiceResponse : Serializable
    {		
		protected HeaderTable headers;
		protected ServiceError error;
		protected object cw;

		public ServiceResponse() {

		}

		public HeaderTable Headers {
            get { return headers; }
            internal set { headers = value; }
        }

		public ServiceError Error {
            get { return error; }
            set { error = value; }
        }

        public object Result {
            get { return cw; }
            set { cw = value; }
        }

        /// <summary>
        /// True when either a result or an error is set, so a response carrying only an error still
        /// reports true.
        /// </summary>
        public bool HasResult {
			get {  return cw != null ||  error != null; }
		}


        /// <summary>
        /// Headers are kept; only the error and the result are cleared.
        /// </summary>
        public virtual void Clear() {
			error = null;
			cw = null;
		}


        public override void Serialize(Builder builder) {
            builder.Write("error", error);
			SerializeResult(builder);
		}


        /// <summary>
        /// Picks the Builder overload by runtime type. A result that matches none of the branches
        /// is cast with as to ISerializable, which yields null for types that do not implement it.
        /// </summary>
        private void SerializeResult(Builder builder) {
            // Order matters: these type checks go from specific to general; byte[] is itself an
            // ICollection, so it is kept out of the array branch.
            if(cw == null)
                builder.Write("result", cw as ISerializable);
            else if(cw is Unknown)
                builder.Write("result", ((Unknown)cw));
            else if(cw is CustomTable)
                builder.Write("result", cw as CustomTable);
            else if(cw is CustomList)
                builder.Write("result", cw as CustomList);
            else if(cw is System.Collections.ICollection && !(cw is byte[]))
                builder.WriteArray("result", cw as System.Collections.ICollection);
            else if(cw is byte[])
                builder.Write("result", cw as byte[], true);
            else
                builder.Write("result", cw as ISerializable);
        }


        public override void Deserialize(Parser parser) {
			throw Drarorel.Utilities.ExceptionUtil.CreateNotSupported(this);
		}
	}

    public class ServiceResponse<T> : ServiceResponse where T : ISerializable, new()
    {
        public ServiceResponse() {
        }

        /// <summary>
        /// Hides the base Result with a typed view of the same field, so HasResult and Clear see it.
        /// </summary>
        public new T Result {
            // Returns default(T) when the stored result is missing or of another type, for example
            // after it was set through the base Result property.
            get { return cw is T ? (T)cw : default(T); }
            set { cw = value; }
        }

        public override void Serialize(Builder builder) {
            builder.Write("error", error);
			builder.Write("result", Result);
		}


        /// <summary>
        /// Both fields are read by the same names that Serialize writes.
        /// </summary>
        public override void Deserialize(Parser parser) {
            error = parser.Read<ServiceError>("error");
            cw = parser.Read<T>("result");
		}
	}
}
