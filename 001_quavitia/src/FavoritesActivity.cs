/*
 * Lists the titles of pages saved in PageCache, opening each through PageListAdapter. The list is
 * rebuilt in OnResume rather than OnCreate, so changes made to the saved pages elsewhere show up
 * each time the activity returns to the foreground.
 */
using System.Linq;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using CommonPCL;

namespace Com.QuaviTia
{
    [Activity]
    public class FavoritesActivity : AppCompatActivity
    {
        RecyclerView _recycler;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ActivityFavorites);

            _recycler = FindViewById<RecyclerView>(Resource.Id.recyclerView);
            _recycler.SetLayoutManager(new LinearLayoutManager(this));
        }

        protected override void OnResume()
        {
            base.OnResume();
            _recycler.SetAdapter(new PageListAdapter(PageCache.GetSavedPages().Select(page => page.title).ToList()));
        }
    }
}
