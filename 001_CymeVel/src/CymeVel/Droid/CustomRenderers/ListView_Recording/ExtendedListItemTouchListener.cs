/*
 * Sends each touch first to the shared ListItemSwipeHandler and then to the associated view, whose
 * OnTouchEvent result decides whether the touch is consumed.
 */
using Android.Runtime;
using Android.Views;
using CymeVel.Droid.Utils;

namespace CymeVel.Droid.CustomRenderers.ListView_Recording
{
    class ExtendedListItemTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        private View _associatedView;

        public ExtendedListItemTouchListener(View view) {
            _associatedView = view;
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            ListItemSwipeHandler.Instance.OnItemDispatchTouchEventListener(_associatedView, e);
            return _associatedView.OnTouchEvent(e);
        }
    }
}
