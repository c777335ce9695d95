/*
 * Maps a list-view position to the index of its item, where position 0 and each group start are
 * header rows. A grouped source (a list of lists) gives each group one header before its items,
 * and a flat source has one header at 0. A tiles row resolves to its first or last tile according
 * to first, and cases without an item give 0.
 */
using CymeVel.Common.Interfaces;
using System.Collections;
using System;

namespace CymeVel.Droid.Utils
{
    public static class IncrementalLoadingHelper
    {
        public static int GetItemIndexByPosition(IIncrementalListView incrementalListView, int position, bool first)
        {
            if (position == 0) { return 0; }

            var sourceList = incrementalListView.ItemsSource;
            if (sourceList != null && sourceList.Count > 0)
            {
                object item = null;
                int subIndex = 0;

                // Group k starts at the count of earlier items plus k. For groups of 3 and 2,
                // headers sit at 1 and 5 with items 2–4 and 6–7. Position 6 gives group 2 with
                // subIndex 0, and a header maps to its group's first item.
                if (sourceList[0] is IList)
                {
                    int index = 1;
                    int itemPos = 0;
                    foreach (IList list in sourceList)
                    {
                        int nextItemPos = itemPos + index;
                        if (nextItemPos <= position && nextItemPos + list.Count >= position)
                        {
                            subIndex = Math.Min(Math.Max(position - nextItemPos - 1, 0), list.Count - 1);
                            sourceList = list;
                            break;
                        }

                        itemPos += list.Count;
                        index++;
                    }

                    item = sourceList[subIndex];
                }
                else
                {
                    // With one header at 0, position 5 reads item 4, clamped to the last item.
                    item = sourceList[Math.Min(Math.Max(position - 1, 0), sourceList.Count - 1)];
                }

                if (item != null)
                {
                    if (item is ITilesRow row)
                    {
                        if (row.Items != null && row.Items.Count > 0)
                        {
                            item = first ? row.Items[0] : row.Items[row.Items.Count - 1];
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    return incrementalListView.IndexOfItem(item);
                }
            }

            return 0;
        }
    }
}
