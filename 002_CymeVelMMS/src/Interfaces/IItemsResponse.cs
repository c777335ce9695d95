/*
 * Common untyped view over list responses: their items and a total count.
 */
using System.Collections;

namespace CymeVel.MMS.Interfaces
{
    public interface IItemsResponse
    {
        IEnumerable Items { get; }
        int Total { get; }
    }
}
