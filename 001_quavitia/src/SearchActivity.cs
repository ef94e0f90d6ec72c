/*
 * Searches the wiki as the user types: each text change starts a search on a thread-pool thread,
 * and the results replace the list on the UI thread. _query holds the latest text, so answers to
 * older queries are dropped. Blank text clears the list at once without sending a request.
 */
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Widget;
using CommonPCL;

namespace Com.QuaviTia
{
    [Activity]
    public class SearchActivity : AppCompatActivity
    {
        RecyclerView _recycler;
        string _query;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ActivitySearch);

            _recycler = FindViewById<RecyclerView>(Resource.Id.recyclerView);
            _recycler.SetLayoutManager(new LinearLayoutManager(this));
            var searchBox = FindViewById<EditText>(Resource.Id.searchBox);
            searchBox.TextChanged += (sender, e) => Search(searchBox.Text);
        }

        void Search(string query)
        {
            _query = query;
            // Because _query is set before this return, any older search still running also
            // discards its results.
            if (string.IsNullOrWhiteSpace(query))
            {
                _recycler.SetAdapter(new PageListAdapter(new List<string>()));
                return;
            }

            ThreadPool.QueueUserWorkItem(o =>
            {
                APIHelper.SearchPages(Library.Configuration.GetGame(), query, out List<string> titles);
                RunOnUiThread(() =>
                {
                    // Only the latest query's results are shown
                    if (query == _query)
                    {
                        // A failed search gives null titles, which are shown as an empty list.
                        _recycler.SetAdapter(new PageListAdapter(titles ?? new List<string>()));
                    }
                });
            });
        }
    }
}
