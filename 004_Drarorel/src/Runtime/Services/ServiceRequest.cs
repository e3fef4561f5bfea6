/*
 * Carries one service call: headers, a method name and the parameters, either as objects or as raw
 * bytes. Serialize writes only the parameters array. Reading them back needs a "types" array
 * supplied to the parser as a parameter.
 */
using Drarorel.Collections;
using Drarorel.Serialization;

namespace Drarorel.Runtime.Services
{
    [System.Serializable]
    public class ServiceRequest : Serializable
    {
        private HeaderTable headers;
        private object[] parameters;

        [System.NonSerialized]
        private byte[] parametersBytes;

        private string method;

        public ServiceRequest() {
        }

        /// <summary>
        /// Captures the method from the headers now, so Method still has a value if Headers is
        /// later set to null.
        /// </summary>
        public ServiceRequest(HeaderTable headers, byte[] parametersBytes) {
            this.headers = headers;
            method = headers.ServiceMethod;
            this.parametersBytes = parametersBytes;
        }


        /// <summary>
        /// This form leaves the method field null, so Method depends on the headers while they are
        /// set.
        /// </summary>
        public ServiceRequest(HeaderTable headers, params object[] parameters) {
            this.headers = headers;
            this.parameters = parameters;
        }

        public HeaderTable Headers {
            get { return headers; }
            internal set { headers = value;}
        }

        public object[] Parameters {
            get { return parameters; }
        }

        public byte[] ParametersBytes {
            get { return parametersBytes; }
            internal set { parametersBytes = value; }
        }

        public string Method {
            get { return (headers == null)? method: headers.ServiceMethod; }
            internal set { method = value; }
        }


        public void Clear() {
            headers = null;
            method = null;
            parameters = null;
            parametersBytes = null;
        }


        public override void Serialize(Builder builder) {
            builder.WriteArray("parameters", parameters);
		}

		public override void Deserialize(Parser parser) {
            // The element types come from the parser's "types" parameter, which must be present
            // when reading.
            parameters = parser.ReadArray("parameters", parser.Param_GetValue<System.Type[]>("types"));
		}
	}
}
