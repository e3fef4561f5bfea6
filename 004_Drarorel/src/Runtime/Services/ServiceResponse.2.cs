using Drarorel.Serialization;

namespace Drarorel.Runtime.Services
{
    public class ServiceResponse<T> : ServiceResponse where T : ISerializable, new()
    {
        private T result;

        public ServiceResponse() {
        }

        /// <summary>
        /// Hides the base Result, so the value set here is separate from the base field, which the
        /// overrides below never write.
        /// </summary>
        public new T Result {
            get { return result; }
            set { result = value; }
        }

        public override void Serialize(Builder builder) {
            builder.Write("error", error);
			builder.Write("result", result);
		}


        public override void Deserialize(Parser parser) {
            error = parser.Read<ServiceError>("error");
            result = parser.Read<T>("result");
		}
	}
}
