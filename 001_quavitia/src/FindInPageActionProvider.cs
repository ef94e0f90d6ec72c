/*
 * Supplies the find-in-page action view: a text box whose every change asks the page's web view to
 * highlight all matches. The activity passed in is expected to be a PageActivity, whose
 * PageFragment's WebView is searched.
 */
using Android.App;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;

namespace Com.QuaviTia
{
    public class FindInPageActionProvider : ActionProvider
    {
        readonly Activity _activity;

        public FindInPageActionProvider(Activity activity) : base(activity)
        {
            _activity = activity;
        }

        public override View OnCreateActionView()
        {
            var searchBox = new EditText(_activity) { Id = Resource.Id.searchBox };
            searchBox.TextChanged += (sender, e) =>
            {
                (_activity as PageActivity).PageFragment.WebView.FindAllAsync(searchBox.Text);
            };
            return searchBox;
        }
    }
}
