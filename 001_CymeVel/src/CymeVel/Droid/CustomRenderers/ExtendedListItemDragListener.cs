/*
 * Turns a drop on a list row into a move request. The drag's local state is expected to be an
 * ItemViewLinkObject holding the dragged view and its move handler. The dragged row's position in
 * its list view becomes the from index, and this listener's row position becomes the to index,
 * both passed to ItemMoved.
 */
using Android.Views;
using Android.Widget;
using Java.Lang;
using CymeVel.Droid.Utils;

namespace CymeVel.Droid.CustomRenderers
{
    /// <summary>
    /// Handles the drag events of the views containing the list items
    /// </summary>
    class ExtendedListItemDragListener : Object, View.IOnDragListener
    {
        private View _associatedView;

        public ExtendedListItemDragListener(View view)
        {
            _associatedView = view;
        }

        public bool OnDrag(View v, DragEvent e)
        {
            var itemViewLink = e.LocalState as ItemViewLinkObject;

            switch (e.Action)
            {
                case DragAction.Ended:
                case DragAction.Exited:
                    // Android also sends Ended after a Drop, so CancelDragNDrop runs after
                    // ItemMoved too; in the renderer shown, both just clear the drag flag.
                    itemViewLink?.MoveHandler?.CancelDragNDrop();
                    break;
                case DragAction.Drop:
                    HandleDrop(v, itemViewLink);
                    break;
                case DragAction.Started:
                    break;
                case DragAction.Location:
                    break;
            }

            // Returning true for every action, Started included, keeps this view receiving the
            // rest of the drag's events.
            return true;
        }

        private void HandleDrop(View v, ItemViewLinkObject itemViewLink)
        {
            if (itemViewLink == null)
            {
	            return;
            }

            var view = itemViewLink.View;
            var oldParentListView = (ListView)view.Parent;
            // The receiving view's grandparent is cast to the list view, while for the dragged
            // view its direct parent is used.
            var newParentListView = (ListView)v.Parent.Parent;

            var oldPosition = oldParentListView.GetPositionForView(view);
            var newPosition = newParentListView.GetPositionForView(_associatedView);

            itemViewLink.MoveHandler.ItemMoved(oldPosition, newPosition);
        }
    }
}
