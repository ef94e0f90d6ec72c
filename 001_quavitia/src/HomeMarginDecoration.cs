/*
 * Gives every RecyclerView item the same margin on all four sides. The margin is 4
 * density-independent pixels, converted once at construction: at density 2 it is 8 pixels.
 */
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;

namespace Com.QuaviTia
{
    public class HomeMarginDecoration : RecyclerView.ItemDecoration
    {
        readonly int _margin;

        public HomeMarginDecoration(Context context)
        {
            _margin = (int)(4 * context.Resources.DisplayMetrics.Density);
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            outRect.Left = outRect.Top = outRect.Right = outRect.Bottom = _margin;
        }
    }
}
