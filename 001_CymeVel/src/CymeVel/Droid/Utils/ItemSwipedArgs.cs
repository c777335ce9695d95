/*
 * Event data for ItemSwiped: the row's list, its position and whether it ended visible.
 */
using Android.Widget;

namespace CymeVel.Droid.Utils
{
    public class ItemSwipedArgs
    {
        public int Position { get; set; }
        public ListView ListView { get; set; }
        public bool Visible { get; set; }
    }
}
