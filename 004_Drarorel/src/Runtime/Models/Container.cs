/*
 * An empty abstract base that ties locators to the IContainer interface.
 */
namespace Drarorel.Runtime.Models
{
    public abstract class Container : IContainer
    {
    }
}
