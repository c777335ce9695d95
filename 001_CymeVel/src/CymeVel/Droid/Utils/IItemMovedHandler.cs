/*
 * Receives drag-and-drop results: an item moved between two indices, or a cancelled drag.
 */
namespace CymeVel.Droid.Utils
{
    public interface IItemMovedHandler
    {
        void ItemMoved(int from, int to);
        void CancelDragNDrop();
    }
}
