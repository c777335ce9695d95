/*
 * Renders the Forms DroidAutoCompleteTextBox as a native AutoCompleteTextView whose suggestions
 * come from the element's GetHintsFunc. Typing starts the nested filter, which waits
 * DelayMiliseconds on its worker thread, skips phrases that were replaced meanwhile, blocks on the
 * hint function and passes the MusicItem results to the nested adapter. The adapter picks a layout
 * per item type and highlights the typed phrase in each name. The renderer keeps the filter's
 * FilterFunc in step with the element, reverts text that fails IsStringValid, shows the element's
 * overlay while typing, and runs SearchCommand on the keyboard's search action.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using CymeVel.Droid;
using CymeVel.Common.Controls;
using CymeVel.Common.Models;
using CymeVel.Common.Strings;
using CymeVel.Common.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using String = Java.Lang.String;
using TextChangedEventArgs = Android.Text.TextChangedEventArgs;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(DroidAutoCompleteTextBox), typeof(CymeVel.Droid.CustomRenderers.AutoCompleteTextBoxRenderer))]
namespace CymeVel.Droid.CustomRenderers
{
    [Obsolete]
    public class AutoCompleteTextBoxRenderer : ViewRenderer<DroidAutoCompleteTextBox, AutoCompleteTextView>
    {
        /// <summary>
        /// Adapter over the latest hint items that is also its own IFilterable, so the text view
        /// filters through the Filter property and results come back through SetHintItems.
        /// </summary>
        private class AutoCompleteItemsAdapter : BaseAdapter<MusicItem>, IFilterable
        {
            private readonly LayoutInflater _layoutInflater;
            private IEnumerable<MusicItem> _items;
            private Filter _filter;

            public AutoCompleteItemsAdapter(Context context)
            {
                _layoutInflater = LayoutInflater.FromContext(context);
            }

            public IEnumerable<MusicItem> Items => _items;
            public override int Count => _items?.Count() ?? 0;
            /// <summary>
            /// Created on first use and then reused, so a FilterFunc assigned by the renderer stays
            /// on the one filter this adapter uses.
            /// </summary>
            public Filter Filter {
                get
                {
                    if (_filter == null) {
                        _filter = new AutoCompleteItemsFilter(this);
                    }
                    return _filter;
                }
            }

            public override MusicItem this[int index] => _items?.ElementAtOrDefault(index) ?? null;

            public override long GetItemId(int position)
            {
                // Ids come from the item's hash code, so items with equal hashes share an id; a
                // position past the end gives 0.
                return _items?.ElementAtOrDefault(position)?.GetHashCode() ?? 0;
            }

            /// <summary>
            /// Returns a layout resource id rather than a small index, and GetView inflates that id
            /// directly: artists and composers, albums, songs and FavoriteAll, and playlists and
            /// genres each get their own layout; any other type gives 0.
            /// </summary>
            public override int GetItemViewType(int position)
            {
                MusicItem item = _items.ElementAt(position);
                if (item is Artist || item is Composer)
                    return Resource.Layout.searchbox_item_artist;
                else if (item is Album || item is Song || item is FavoriteAll)
                    return Resource.Layout.searchbox_item_album;
                else if (item is Playlist || item is Genre)
                    return Resource.Layout.searchbox_item_playlist;
                return 0;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                View itemView = _layoutInflater.Inflate(GetItemViewType(position), null);
                MusicItem item = _items.ElementAt(position);

                // LastPublishedPhrase is set in PublishResults just before SetHintItems, the only
                // place _items changes, so it is set whenever rows exist. Example: ' Beat ' trims
                // to 'beat', which is found at index 4 in 'the beatles', so characters 4 to 8 of
                // 'The Beatles' are coloured black.
                string lastPublishedPhrase = (Filter as AutoCompleteTextBoxRenderer.AutoCompleteItemsFilter).LastPublishedPhrase.Trim().ToLower();
                int substringIndex = item.Name.ToLower().IndexOf(lastPublishedPhrase);

                SpannableString spannableString = new SpannableString(item.Name);

                if (substringIndex != -1)
                {
                    int substringEndIndex = substringIndex + lastPublishedPhrase.Length;
                    spannableString.SetSpan(new Android.Text.Style.ForegroundColorSpan(Xamarin.Forms.Color.Black.ToAndroid()), substringIndex, substringEndIndex, SpanTypes.ExclusiveExclusive);
                }

                itemView.FindViewById<TextView>(Resource.Id.item_textView).SetText(spannableString, TextView.BufferType.Spannable);
                // The secondary and details views are looked up with ?. because not every layout
                // has them.
                itemView.FindViewById<TextView>(Resource.Id.item_secondary_name_textView)?.SetText(item.SecondaryName, TextView.BufferType.Normal);
                itemView.FindViewById<TextView>(Resource.Id.item_details_textView)?.SetText(item.Details, TextView.BufferType.Normal);

                return itemView;
            }

            public override Java.Lang.Object GetItem(int position)
            {
                // Returns the item's name, so the text view gets a string for the chosen
                // suggestion instead of the MusicItem.
                return _items?.ElementAtOrDefault(position)?.Name;
            }

            public void SetHintItems(IEnumerable<MusicItem> hints)
            {
                _items = hints;
                // Non-empty results refresh the list; null or empty ones mark the data invalid.
                if (hints != null && hints.Any())
                    NotifyDataSetChanged();
                else
                    NotifyDataSetInvalidated();
            }
        }

        private class AutoCompleteItemsFilter : Filter
        {
            private readonly AutoCompleteItemsAdapter _adapter;
            /// <summary>
            /// Phrase of the most recent PerformFiltering call; it is compared after the delay and
            /// again when publishing, so stale results are dropped.
            /// </summary>
            private string _lastPhrase;

            public string LastPublishedPhrase { get; private set; }

            public Func<string, Task<IEnumerable<MusicItem>>> FilterFunc { get; set; }

            public AutoCompleteItemsFilter(AutoCompleteItemsAdapter adapter)
            {
                _adapter = adapter;
            }

            protected override Filter.FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                // Empty text yields no results object at all.
                if (constraint == null || constraint.Length() == 0)
                    return null;

                var filterTest = constraint.ToString();

                _lastPhrase = filterTest;

                // Blocks the filter's worker thread for 750 ms; if another phrase was recorded in
                // the meantime, the lookup below is skipped and an empty result is returned.
                Task.Delay(DelayMiliseconds).Wait();

                IEnumerable<MusicItem> items = new List<MusicItem>();
                if (_lastPhrase == filterTest)
                {
                    // Blocks on the hint function's task; an unset FilterFunc gives no
                    // suggestions.
                    items = this.FilterFunc?.Invoke(filterTest).Result ?? items;
                }

                // Values must be a Java object, so the managed sequence is wrapped in
                // JavaObjectWrapper.
                return new Filter.FilterResults
                {
                    Count = items.Count(),
                    Values = new JavaObjectWrapper<IEnumerable<MusicItem>>(items)
                };
            }

            protected override void PublishResults(Java.Lang.ICharSequence constraint, Filter.FilterResults results)
            {
                // Results for any phrase other than the latest one are discarded, so a slow lookup
                // cannot overwrite newer hints.
                if (constraint == null || _lastPhrase != constraint.ToString())
                {
                    return;
                }
                var items = results.Values as JavaObjectWrapper<IEnumerable<MusicItem>>;

                LastPublishedPhrase = constraint.ToString();
                _adapter.SetHintItems(items.Obj);
            }

            public class JavaObjectWrapper <T> : Java.Lang.Object
            {
                public JavaObjectWrapper(T obj)
                {
                    Obj = obj;
                }

                public T Obj { get; set; }
            }
        }

        /// <summary>
        /// Wait applied in PerformFiltering before each lookup.
        /// </summary>
        private const int DelayMiliseconds = 750;
        private AutoCompleteTextView _textView;
        /// <summary>
        /// Last text accepted by TextChanged; it is put back when new text fails IsStringValid.
        /// </summary>
        private string _oldText = string.Empty;

        protected override void OnElementChanged(ElementChangedEventArgs<DroidAutoCompleteTextBox> e)
        {
            base.OnElementChanged(e);

            // The native control is built only once; later element changes only move the
            // ClearRequested subscription and hand on the hint function.
            if (Control == null)
            {
                AutoCompleteItemsAdapter adapter = new AutoCompleteItemsAdapter(Context);

                // A Threshold of 1 starts filtering after the first character; the Search IME
                // option is the action EditorAction responds to.
                _textView = new AutoCompleteTextView(this.Context)
                {
                    Hint = CymeVel.Common.Strings.Resources.SearchBarPlaceholder,
                    ImeOptions = ImeAction.Search,
                    Threshold = 1,
                    DropDownVerticalOffset = 16,
                    Adapter = adapter
                };

                _textView.SetSingleLine();
                _textView.SetTextColor(Color.Black.ToAndroid());
                _textView.SetHintTextColor(Color.Gray.ToAndroid());
                _textView.SetBackgroundResource(Resource.Drawable.searchbox_outline);
                _textView.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.searchbox_ic_search, 0, 0, 0);

                _textView.SetDropDownBackgroundResource(Resource.Drawable.searchbox_outline);
                SetNativeControl(_textView);
                _textView.TextChanged += TextChanged;
                _textView.EditorAction += EditorAction;
                // Gaining focus brings up the soft keyboard.
                _textView.FocusChange += (sender, fce) => {
                    if (fce.HasFocus)
                    {
                        ShowKeyboard();
                    }
                };
            }

            if (e.OldElement != null)
            {
                e.OldElement.ClearRequested -= ClearRequested;
            }

            if (e.NewElement != null)
            {
                e.NewElement.ClearRequested += ClearRequested;
                // A hint function set before the renderer existed reaches the filter here.
                ((Control.Adapter as AutoCompleteItemsAdapter).Filter as AutoCompleteItemsFilter).FilterFunc = e.NewElement.GetHintsFunc;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Keeps the filter's FilterFunc current when the element's hint function is replaced
            // after the renderer is attached.
            if (e.PropertyName == DroidAutoCompleteTextBox.GetHintsFuncProperty.PropertyName)
            {
                ((Control.Adapter as AutoCompleteItemsAdapter).Filter as AutoCompleteItemsFilter).FilterFunc = Element.GetHintsFunc;
            }
        }

        private void ShowKeyboard()
        {
            // Posted so it runs on the control's queue after the current focus event; focus is
            // requested again 100 ms later.
            Control.Post(() =>
            {
                var inputMethodManager = (InputMethodManager) Context.GetSystemService(Context.InputMethodService);
                inputMethodManager.ShowSoftInput(_textView, ShowFlags.Implicit);
                _textView.PostDelayed(() => _textView.RequestFocus(), 100);
            });
        }

        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            var s = e.Text?.ToString();
            // Rejected text is replaced by the last accepted text, which raises TextChanged again
            // with that text.
            if (!s.IsStringValid())
            {
                Control.Text = _oldText;
                return;
            }
            _oldText = s;

            if (Element != null)
            {
                // Every accepted change shows the element's overlay; EditorAction hides it after a
                // search.
                Element.IsOverlayVisible = true;
            }
        }

        private void ClearRequested(object sender, EventArgs e)
        {
            // Clearing the text goes through TextChanged like any other edit.
            Control.Text = string.Empty;
        }

        private void EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Only the search action runs the command, with the current text as its parameter;
            // when it runs, focus is dropped, the overlay hidden and the keyboard closed.
            if (e.ActionId == ImeAction.Search)
            {
                ICommand command = Element?.SearchCommand;
                var token = Control.Text;
                if (command != null && command.CanExecute(token))
                {
                    command.Execute(token);
                    Control.ClearFocus();
                    Element.IsOverlayVisible = false;
                    var inputMethodManager = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);
                    inputMethodManager.HideSoftInputFromWindow(Control.ApplicationWindowToken,
                        HideSoftInputFlags.None);
                }
            }
        }
    }
}
