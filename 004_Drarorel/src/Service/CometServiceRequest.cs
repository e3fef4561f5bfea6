/*
 * A service request type for comet traffic that adds nothing to ServiceRequest.
 */
using Drarorel.Runtime.Services;

namespace Drarorel.Service {
	public class CometServiceRequest : ServiceRequest {
		public CometServiceRequest() { }
	}
}
