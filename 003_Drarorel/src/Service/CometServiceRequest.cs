/*
 * Defines a ServiceRequest subtype that adds no members or behaviour.
 */
using Drarorel.Collections;
using Drarorel.Runtime.Services;

namespace Drarorel.Service
{
	public class CometServiceRequest : ServiceRequest
	{
		public CometServiceRequest()
			: base()
		{
		}
	}
}
