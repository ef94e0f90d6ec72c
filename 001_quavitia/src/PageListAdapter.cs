/*
 * Shows page titles in a RecyclerView and opens the tapped one in PageActivity, building its URL
 * from the configured game and the title. Each row's TitleViewHolder reports the holder's current
 * position on click, and the adapter maps that position back to a title.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using CommonPCL;

namespace Com.QuaviTia
{
    public class PageListAdapter : RecyclerView.Adapter
    {
        readonly List<string> _titles;

        public PageListAdapter(List<string> titles)
        {
            _titles = titles;
        }

        public override int ItemCount => _titles.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.TitleListItem, parent, false);
            // The title is looked up from the position at click time rather than captured here,
            // because RecyclerView reuses row views for other positions.
            return new TitleViewHolder(view, position =>
            {
                var intent = new Intent(parent.Context, typeof(PageActivity));
                intent.PutExtra(PageActivity.KeyPageUrl, APIHelper.GetPageUrl(Library.Configuration.GetGame(), _titles[position]));
                parent.Context.StartActivity(intent);
            });
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as TitleViewHolder).Title.Text = _titles[position];
        }

        class TitleViewHolder : RecyclerView.ViewHolder
        {
            public TextView Title;

            public TitleViewHolder(View v, Action<int> listener) : base(v)
            {
                Title = v.FindViewById<TextView>(Resource.Id.title);
                v.Click += (sender, e) => listener(AdapterPosition);
            }
        }
    }
}
