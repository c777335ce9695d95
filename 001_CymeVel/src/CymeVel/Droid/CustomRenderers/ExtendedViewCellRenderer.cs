/*
 * Gives each cell view built by the base renderer its own drag and touch listeners, and sets the
 * view's Android id from the cell's RecyclerId.
 */
using Android.Content;
using Android.Views;
using CymeVel.Droid.Utils;
using Xamarin.Forms.Platform.Android;
using CymeVel.Common.Controls;
using CymeVel.Droid.CustomRenderers.ListView_Recording;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ExtendedViewCell), typeof(CymeVel.Droid.CustomRenderers.ExtendedViewCellRenderer))]
namespace CymeVel.Droid.CustomRenderers
{
  public class ExtendedViewCellRenderer : ViewCellRenderer
  {
    protected override View GetCellCore(Xamarin.Forms.Cell item, View convertView, ViewGroup parent, Context context)
    {
      var view = base.GetCellCore(item, convertView, parent, context) as ViewGroup;
      // The listener keeps this row as the drop target, whose list position becomes the move
      // destination.
      view.SetOnDragListener(new ExtendedListItemDragListener(view));
      view.SetOnTouchListener(new ExtendedListItemTouchListener(view));
      view.Id = ((ExtendedViewCell)item).RecyclerId;
      return view;
    }
  }
}
