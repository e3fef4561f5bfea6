/*
 * An empty subclass of CustomTable, so game filters are plain key/value entries.
 */
using Drarorel.Collections;

namespace Drarorel
{
	public class GetGameFilters : CustomTable
	{
	}
}
