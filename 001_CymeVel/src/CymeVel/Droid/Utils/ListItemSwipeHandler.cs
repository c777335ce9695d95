/*
 * Lets list rows be dragged sideways and settle back in place or hidden to the left or right,
 * through one lazily created shared instance. A row forwards its Down touch to
 * OnItemDispatchTouchEventListener, which records the row, its start x and its list position. The
 * list forwards every touch to OnListDispatchTouchEventListener, which tracks the last move step,
 * drags the row with RepositionView and, on Up, picks a resting place in ProcessViewPosition.
 * AnimateView slides the row there, and AnimationEnd restores its alpha, queues it for ResetSwipes
 * and raises ItemSwiped when the end differs from the start. All lists share this state.
 */
using Android.Animation;
using Android.Views.Animations;
using Android.Widget;
using System;
using System.Collections.Generic;
using Android.Views;

namespace CymeVel.Droid.Utils
{
    public class ListItemSwipeHandler
    {
        private bool _fingerUp = true;

        /// <summary>
        /// Position stored when the row's grandparent is not a ListView, and after ResetSwipes.
        /// </summary>
        public const int DefaultPosition = -1;

        private const int DefaultListSize = 10;
        /// <summary>
        /// Pixel limits per move event: a step wider than 10 with under 10 vertical starts a drag,
        /// and a final step over 50 counts as a fling. AnimationTime is in ms.
        /// </summary>
        private const int MinSwipeDelta = 10;
        private const int MinScrollDelta = 50;
        private const int AnimationTime = 150;
        /// <summary>
        /// Smallest gap between the drag's start x and the target x that counts as a change.
        /// </summary>
        private const float VisibilityThreshold = 0.1f;

        private static ListItemSwipeHandler instance;

        private View _itemView;
        private int _itemViewPosition;
        /// <summary>
        /// Row x at touch-down: 0 at rest, and plus or minus Width when hidden.
        /// </summary>
        private float _initialLeft;

        /// <summary>
        /// Direction and size of the latest move step only, not of the whole drag.
        /// </summary>
        private bool _scrollingRight;
        private float _scrollDeltaX;
        private float _scrollDeltaY;
        private float _motionEventPrevX;
        private float _motionEventPrevY;

        private bool _animating;
        private ObjectAnimator _animatorView;

        private bool _itemViewChanged;
        private bool _itewViewVisible;

        /// <summary>
        /// Views that finished an animation; ResetSwipes moves them back to x 0.
        /// </summary>
        private List<View> _viewsToReset;

        /// <summary>
        /// Creates the instance on first access and returns the same one afterwards.
        /// </summary>
        public static ListItemSwipeHandler Instance
        {
            get
            {
                var instance = ListItemSwipeHandler.instance;
                var result = instance ?? new ListItemSwipeHandler();

                ListItemSwipeHandler.instance = result;
                return result;
            }
        }

        /// <summary>
        /// True from a list Down until the next Up.
        /// </summary>
        public bool SwipeInProgress => !_fingerUp;

        public event EventHandler<ItemSwipedArgs> ItemSwiped;

        public int ItemPosition => _itemViewPosition;

        private enum AnimatePosition
        {
            LeftVisible,
            LeftInvisible,
            RightVisible,
            RightInvisible
        }

        /// <summary>
        /// Bridges the Java listener interface to AnimationEnd. Android also delivers
        /// OnAnimationEnd after cancelling a running animation, so AnimationEnd runs for cancelled
        /// slides too.
        /// </summary>
        private class AnimatorListiner : Java.Lang.Object, Animator.IAnimatorListener
        {
            private readonly ListItemSwipeHandler _swiper;

            public AnimatorListiner(ListItemSwipeHandler swiper)
                => _swiper = swiper;

            public void OnAnimationCancel(Animator animation) { }

            public void OnAnimationEnd(Animator animation)
                => _swiper.AnimationEnd();

            public void OnAnimationRepeat(Animator animation) { }

            public void OnAnimationStart(Animator animation) { }
        }

        private ListItemSwipeHandler()
        {
            _viewsToReset = new List<View>(DefaultListSize);
        }

        /// <summary>
        /// Only Down matters here. The row's grandparent is expected to be the ListView; otherwise
        /// the position is DefaultPosition.
        /// </summary>
        public void OnItemDispatchTouchEventListener(View item, MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down)
            {
                _itemView = item;
                _initialLeft = _itemView.GetX();
                _itemViewPosition = _itemView.Parent.Parent is ListView listView
                    ? listView.GetPositionForView(_itemView) : DefaultPosition;
            }
        }

        /// <summary>
        /// Returns true when the event is used for a swipe. Down only records the start point and
        /// returns false, so the list still sees it.
        /// </summary>
        public bool OnListDispatchTouchEventListener(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Up)
            {
                _fingerUp = true;

                // A row left off 0 is settled on release and the event is consumed. A row at 0 is
                // forgotten, so later moves are ignored until the next row Down.
                if (_itemView != null && (int)_itemView.GetX() != 0)
                {
                    ProcessViewPosition(_itemView);
                    return true;
                }
                else
                {
                    _itemView = null;
                    return false;
                }
            }
            else
            {
                if (e.Action == MotionEventActions.Down)
                {
                    _fingerUp = false;
                    _motionEventPrevX = e.GetX();
                    _motionEventPrevY = e.GetY();

                    return false;
                }
                else
                {
                    if (e.Action == MotionEventActions.Move && _itemView != null)
                    {
                        // Deltas are measured from the previous event, not from Down, so each Move
                        // is one step.
                        _scrollingRight = e.GetX() > _motionEventPrevX;
                        _scrollDeltaX = Math.Abs(e.GetX() - _motionEventPrevX);
                        _scrollDeltaY = Math.Abs(e.GetY() - _motionEventPrevY);
                        _motionEventPrevX = e.GetX();
                        _motionEventPrevY = e.GetY();

                        // A drag starts on a mostly horizontal step and continues on any step once
                        // the row is off 0. The ListView and its ancestors are then told not to
                        // intercept, so vertical scrolling does not take over mid-swipe.
                        if (_scrollDeltaX > MinSwipeDelta && _scrollDeltaY < MinSwipeDelta
                            || _itemView != null && (int)_itemView.GetX() != 0)
                        {
                            ((_itemView.Parent.Parent as ListView) as ViewGroup)
                                ?.RequestDisallowInterceptTouchEvent(true);

                            RepositionView();
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Puts every queued view back at x 0 without animation and empties the queue. With nothing
        /// queued, the position and start x are left as they are.
        /// </summary>
        public void ResetSwipes()
        {
            if (_viewsToReset.Count > 0)
            {
                var views = new List<View>(DefaultListSize);

                _viewsToReset.ForEach(v =>
                {
                    v.SetX(0);
                    views.Add(v);
                });

                views.ForEach(v =>
                {
                    _viewsToReset.Remove(v);
                });

                _initialLeft = 0;
                _itemViewPosition = DefaultPosition;
            }
        }

        /// <summary>
        /// Returns the current row to x 0 at once and forgets it.
        /// </summary>
        public void ResetView()
        {
            if (_itemView != null)
            {
                _itemView.SetX(0);
                _itemView = null;
            }
        }

        /// <summary>
        /// Alpha goes back to 1 because dragging faded the row. The event is raised only when
        /// AnimateView judged the end different from the start, and its ListView is null if the
        /// row's grandparent is not one.
        /// </summary>
        public void AnimationEnd()
        {
            _animating = false;
            var animatedView = ((View)_animatorView.Target);
            animatedView.Alpha = 1f;
            _viewsToReset.Add(animatedView);

            if (_itemViewChanged)
            {
                var listView = (animatedView.Parent.Parent as ListView);

                ItemSwiped?.Invoke(this,
                    new ItemSwipedArgs { Position = _itemViewPosition, ListView = listView, Visible = _itewViewVisible });
            }
        }

        /// <summary>
        /// A last step over 50 px counts as a fling. Right from a positive offset hides to the
        /// right. Left from a negative offset hides to the left. A fling against the offset returns
        /// the row to 0. Otherwise distance decides, with integer division: for width 900, a row
        /// starting at rest hides once it is at 300 or more and returns below that. A row starting
        /// hidden right stays hidden only at 600 or more, one starting hidden left at -600 or less.
        /// </summary>
        private void ProcessViewPosition(View item)
        {
            if (_fingerUp)
            {
                var itemLeft = item.GetX();

                if (_scrollingRight && _scrollDeltaX > MinScrollDelta && itemLeft > 0)
                {
                    AnimateView(item, AnimatePosition.RightInvisible);
                }
                else
                {
                    if (_scrollingRight && _scrollDeltaX > MinScrollDelta && itemLeft < 0)
                    {
                        AnimateView(item, AnimatePosition.RightVisible);
                    }
                    else
                    {
                        if (!_scrollingRight && _scrollDeltaX > MinScrollDelta && itemLeft > 0)
                        {
                            AnimateView(item, AnimatePosition.LeftVisible);
                        }
                        else
                        {
                            if (!_scrollingRight && _scrollDeltaX > MinScrollDelta && itemLeft < 0)
                            {
                                AnimateView(item, AnimatePosition.LeftInvisible);
                            }
                            else
                            {
                                if ((int)_initialLeft == 0 && itemLeft > 0 && itemLeft < _itemView.Width / 3)
                                {
                                    AnimateView(item, AnimatePosition.LeftVisible);
                                }
                                else
                                {
                                    if ((int)_initialLeft == 0 && itemLeft >= _itemView.Width / 3)
                                    {
                                        AnimateView(item, AnimatePosition.RightInvisible);
                                    }
                                    else
                                    {
                                        if ((int)_initialLeft == 0 && itemLeft > -_itemView.Width / 3)
                                        {
                                            AnimateView(item, AnimatePosition.RightVisible);
                                        }
                                        else
                                        {
                                            if ((int)_initialLeft == 0)
                                            {
                                                AnimateView(item, AnimatePosition.LeftInvisible);
                                            }
                                            else
                                            {
                                                if ((int)_initialLeft > 0 && itemLeft >= _itemView.Width * 2 / 3)
                                                {
                                                    AnimateView(item, AnimatePosition.RightInvisible);
                                                }
                                                else
                                                {
                                                    if ((int)_initialLeft > 0)
                                                    {
                                                        AnimateView(item, AnimatePosition.LeftVisible);
                                                    }
                                                    else
                                                    {
                                                        if ((int)_initialLeft < 0 &&
                                                            itemLeft > -_itemView.Width * 2 / 3)
                                                        {
                                                            AnimateView(item, AnimatePosition.RightVisible);
                                                        }
                                                        else
                                                        {
                                                            AnimateView(item, AnimatePosition.LeftInvisible);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (_animatorView != null)
                {
                    _animatorView.Cancel();
                }
            }
        }

        /// <summary>
        /// Moves the row by the latest step in the drag direction, ignoring moves while animating
        /// or after release. At the edge the row wraps: with width 900, a row at 899 moving right
        /// jumps to -899, and one at -899 moving left jumps to 900.
        /// </summary>
        private void RepositionView()
        {
            if (_animating || _fingerUp)
            {
                return;
            }

            if (_scrollingRight)
            {
                var itemLeft = _itemView.GetX() + _scrollDeltaX;
                if (_itemView.GetX() >= _itemView.Width - 1)
                {
                    _itemView.SetX(-(_itemView.Width - 1));
                }
                else
                {
                    _itemView.SetX(itemLeft);
                }
            }
            else
            {
                var itemLeft = _itemView.GetX() - _scrollDeltaX;
                if (_itemView.GetX() <= -(_itemView.Width - 1))
                {
                    _itemView.SetX(_itemView.Width);
                }
                else
                {
                    _itemView.SetX(itemLeft);
                }
            }

            // Fades the row by distance: width 900, x 300 and step 20 give (900 - 280) / 900,
            // about 0.69.
            var alpha = (_itemView.Width - Math.Abs(_itemView.GetX() - _scrollDeltaX)) / _itemView.Width;
            _itemView.Alpha = (float)alpha;
        }

        /// <summary>
        /// Cancelling a running previous animation ends it, which runs AnimationEnd for its view.
        /// Hidden targets are plus or minus Width, and both visible targets are 0.
        /// </summary>
        private void AnimateView(View item, AnimatePosition position)
        {
            if (_animatorView != null)
            {
                _animatorView.Cancel();
            }

            float animateTo;

            switch (position)
            {
                case AnimatePosition.LeftInvisible:
                    animateTo = -item.Width;
                    break;
                case AnimatePosition.RightInvisible:
                    animateTo = item.Width;
                    break;
                default:
                    animateTo = 0;
                    break;
            }

            _animating = true;

            // Animates the x property linearly from the current x over AnimationTime ms, with a
            // new listener added to each animator.
            var holder1 = PropertyValuesHolder.OfFloat("x", item.GetX(), animateTo);
            _animatorView = ObjectAnimator.OfPropertyValuesHolder(item, holder1);
            _animatorView.SetInterpolator(new LinearInterpolator());
            _animatorView.SetDuration(AnimationTime);
            _animatorView.AddListener(new AnimatorListiner(this));

            _animatorView.Start();

            // These flags are set after Start and read by AnimationEnd when the slide finishes.
            // Going from rest to 900 is a change with Visible false; going from 900 back to 900 is
            // no change, so no event is raised.
            if (Math.Abs(animateTo - _initialLeft) > VisibilityThreshold)
            {
                _itemViewChanged = true;
                _itewViewVisible = position == AnimatePosition.LeftVisible ||
                                   position == AnimatePosition.RightVisible;
            }
            else
            {
                _itemViewChanged = false;
            }
        }
    }
}
