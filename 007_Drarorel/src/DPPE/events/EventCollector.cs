/*
 * Specializes the event collector base for DPPEEvent and supplies Clone, which passes the events
 * at indices 0 to Count-1, in order, to a new collector's Add.
 */
using Drarorel.DPPE.events;
using GPhysics.Abs.Events;

namespace Drarorel.DPPE.events
{
    /// <summary>
    /// Класс служит для хранения list'а эвентов DPPE.
    /// </summary>
    public class EventCollector : EventCollectorBase<DPPEEvent> { public override EventCollectorBase<DPPEEvent> Clone()
        {
            var result = new EventCollector();
            for (int i = 0; i < Count; i++)
            {
                result.Add(this[i]);
            }
            return result;
        } }
}
