// Stand-in for the Android support libraries (v4, v7 appcompat and recyclerview, design) as the stand-in device runs them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    public class Fragment
    {
        internal View View;
        internal bool Resumed;

        public FragmentActivity Activity { get; internal set; }
        public Bundle Arguments { get; set; }
        public bool HasOptionsMenu { get; set; }
        public FragmentManager FragmentManager { get; internal set; }
        public Android.Content.Res.Resources Resources => Activity.Resources;

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnDestroy() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }

        public void StartActivity(Intent intent) { Activity.StartActivity(intent); }

        internal void Create(FragmentManager manager, ViewGroup container)
        {
            FragmentManager = manager;
            Activity = manager.Activity;
            OnAttach(Activity);
            // OnCreate and OnCreateView get a null bundle even after recreation, unlike Android.
            OnCreate(null);
            View = OnCreateView(LayoutInflater.From(Activity), container, null);
        }

        internal void Resume()
        {
            if (Resumed)
                return;
            Resumed = true;
            OnResume();
        }

        internal void Pause()
        {
            if (!Resumed)
                return;
            Resumed = false;
            OnPause();
        }

        internal void Destroy()
        {
            Pause();
            OnDestroy();
            Activity = null;
        }
    }

    public class DialogFragment : Fragment
    {
        public const int StyleNoTitle = 1;

        bool _dismissed;

        public void SetStyle(int style, int theme) { }

        public void Show(FragmentManager manager, string tag)
        {
            Device.Post(() =>
            {
                Create(manager, null);
                if (_dismissed)
                    return;
                manager.Activity.Dialogs.Add(this);
                Resume();
            });
        }

        public void Dismiss()
        {
            _dismissed = true;
            if (Activity != null && Activity.Dialogs.Remove(this))
                Destroy();
        }
    }

    public class FragmentManager
    {
        internal readonly FragmentActivity Activity;
        internal readonly Dictionary<int, Fragment> Fragments = new Dictionary<int, Fragment>();

        internal FragmentManager(FragmentActivity activity) { Activity = activity; }

        public FragmentTransaction BeginTransaction() { return new FragmentTransaction(this); }
        /// <summary>
        /// Does nothing; the stub keeps no back stack, whereas Android pops the last back-stack
        /// entry.
        /// </summary>
        public void PopBackStack() { }
    }

    public class FragmentTransaction
    {
        readonly FragmentManager _manager;
        readonly List<KeyValuePair<int, Fragment>> _replacements = new List<KeyValuePair<int, Fragment>>();

        internal FragmentTransaction(FragmentManager manager) { _manager = manager; }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            _replacements.Add(new KeyValuePair<int, Fragment>(containerViewId, fragment));
            return this;
        }

        /// <summary>
        /// Same as Commit; the stub never throws for a commit after state is saved, as Android's
        /// Commit does.
        /// </summary>
        public int CommitAllowingStateLoss() { return Commit(); }

        public int Commit()
        {
            Device.Post(() =>
            {
                foreach (var replacement in _replacements)
                {
                    var container = (ViewGroup)_manager.Activity.FindViewById(replacement.Key);
                    if (_manager.Fragments.TryGetValue(replacement.Key, out var old))
                        old.Destroy();
                    container.RemoveAllViews();
                    _manager.Fragments[replacement.Key] = replacement.Value;
                    replacement.Value.Create(_manager, container);
                    container.AddView(replacement.Value.View);
                    if (_manager.Activity.Resumed)
                        replacement.Value.Resume();
                }
            });
            // Always returns 0; Android returns the back-stack entry id, or a negative number when
            // none was added.
            return 0;
        }
    }

    public class FragmentActivity : Activity
    {
        FragmentManager _fragmentManager;

        public FragmentManager SupportFragmentManager => _fragmentManager ?? (_fragmentManager = new FragmentManager(this));

        internal IEnumerable<Fragment> AllFragments =>
            SupportFragmentManager.Fragments.Values.Concat(Dialogs.OfType<Fragment>()).ToList();

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Fragments are asked here, so an activity override that skips base never reaches
            // them; Android asks the activity first and then its fragments, whatever the override
            // does.
            return AllFragments.Any(f => f.HasOptionsMenu && f.OnOptionsItemSelected(item));
        }

        internal override void PerformResume()
        {
            base.PerformResume();
            foreach (var fragment in AllFragments)
                fragment.Resume();
        }

        internal override void PerformPause()
        {
            foreach (var fragment in AllFragments)
                fragment.Pause();
            base.PerformPause();
        }

        internal override void PerformDestroy()
        {
            foreach (var fragment in AllFragments)
                fragment.Destroy();
            base.PerformDestroy();
        }

        internal override Menu BuildMenu()
        {
            var menu = base.BuildMenu();
            foreach (var fragment in AllFragments.Where(f => f.HasOptionsMenu))
                fragment.OnCreateOptionsMenu(menu, MenuInflater);
            return menu;
        }
    }
}

namespace Android.Support.V4.View
{
    public abstract class ActionProvider
    {
        protected ActionProvider(Context context) { }

        public abstract Android.Views.View OnCreateActionView();
    }

    public static class MenuItemCompat
    {
        public static IMenuItem SetActionProvider(IMenuItem item, ActionProvider provider)
        {
            ((MenuItem)item).ActionProvider = provider;
            return item;
        }
    }
}

namespace Android.Support.V4.Widget
{
    public static class GravityCompat
    {
        public const int Start = 8388611;
    }

    public class DrawerLayout : ViewGroup
    {
        internal readonly HashSet<Android.Views.View> Open = new HashSet<Android.Views.View>();

        public DrawerLayout(Context context) : base(context) { }

        public void OpenDrawer(Android.Views.View drawer) { Open.Add(drawer); }
        public void CloseDrawer(Android.Views.View drawer) { Open.Remove(drawer); }
        public void CloseDrawers() { Open.Clear(); }

        public void OpenDrawer(int gravity)
        {
            // Any gravity but Start looks for "end", and only the exact strings "start" and "end"
            // match; Android also resolves left, right and combined gravities.
            OpenDrawer(Children.First(c => c.LayoutGravity == (gravity == GravityCompat.Start ? "start" : "end")));
        }
    }

    public class NestedScrollView : ViewGroup
    {
        public NestedScrollView(Context context) : base(context) { }

        public int ScrollX { get; private set; }
        public int ScrollY { get; private set; }

        public void SmoothScrollTo(int x, int y)
        {
            // Jumps at once and does not clamp to the content size, unlike Android's animated,
            // clamped scroll.
            ScrollX = x;
            ScrollY = y;
        }
    }
}

namespace Android.Support.V7.View
{
    public class ActionMode
    {
        internal readonly ICallback Callback;
        internal readonly Menu Menu;
        readonly Activity _activity;

        internal ActionMode(Activity activity, ICallback callback)
        {
            _activity = activity;
            Callback = callback;
            Menu = new Menu(activity);
        }

        public void Finish()
        {
            if (_activity.ActionMode != this)
                return;
            _activity.ActionMode = null;
            Callback.OnDestroyActionMode(this);
        }

        public interface ICallback
        {
            bool OnCreateActionMode(ActionMode mode, IMenu menu);
            bool OnActionItemClicked(ActionMode mode, IMenuItem item);
            void OnDestroyActionMode(ActionMode mode);
            bool OnPrepareActionMode(ActionMode mode, IMenu menu);
        }
    }
}

namespace Android.Support.V7.App
{
    using Android.Support.V7.View;
    using Toolbar = Android.Support.V7.Widget.Toolbar;

    public class ActionBar
    {
        readonly Toolbar _toolbar;

        internal ActionBar(Toolbar toolbar) { _toolbar = toolbar; }

        public string Title
        {
            get { return _toolbar.Title; }
            set { _toolbar.Title = value; }
        }
    }

    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }

        public void SetSupportActionBar(Toolbar toolbar)
        {
            SupportActionBar = new ActionBar(toolbar);
            toolbar.NavigationClick += (sender, e) => OnOptionsItemSelected(new MenuItem { ItemId = Android.Resource.Id.Home });
        }

        public ActionMode StartSupportActionMode(ActionMode.ICallback callback)
        {
            var mode = new ActionMode(this, callback);
            // The callback's result is ignored and OnPrepareActionMode is not called, whereas
            // Android drops the mode when creation returns false and otherwise prepares it.
            callback.OnCreateActionMode(mode, mode.Menu);
            foreach (var item in mode.Menu.Items.Where(i => i.ActionProvider != null))
                item.ActionView = item.ActionProvider.OnCreateActionView();
            ActionMode = mode;
            return mode;
        }
    }

    public class AppCompatDialogFragment : Android.Support.V4.App.DialogFragment { }
}

namespace Android.Support.V7.Widget
{
    using Android.Graphics;
    using View = Android.Views.View;

    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }

        public string Title { get; set; }

        public event EventHandler NavigationClick;

        public void SetNavigationIcon(int resId) { }

        internal void Navigate() { NavigationClick?.Invoke(this, EventArgs.Empty); }
    }

    public class RecyclerView : ViewGroup
    {
        Adapter _adapter;
        readonly List<ItemDecoration> _decorations = new List<ItemDecoration>();

        public RecyclerView(Context context) : base(context) { }

        public bool HasFixedSize { get; set; }

        /// <summary>
        /// Ignored; the stub lays out nothing and binds items even with no layout manager, where
        /// Android shows none.
        /// </summary>
        public void SetLayoutManager(LayoutManager layout) { }
        public void AddItemDecoration(ItemDecoration decor) { _decorations.Add(decor); }

        public void SetAdapter(Adapter adapter)
        {
            _adapter = adapter;
            adapter.Recycler = this;
            Bind();
        }

        // Creates and binds a holder for every position: no recycling.
        internal void Bind()
        {
            RemoveAllViews();
            for (int position = 0; position < _adapter.ItemCount; position++)
            {
                var holder = _adapter.OnCreateViewHolder(this, _adapter.GetItemViewType(position));
                holder.AdapterPosition = position;
                _adapter.OnBindViewHolder(holder, position);
                foreach (var decoration in _decorations)
                    decoration.GetItemOffsets(new Rect(), holder.ItemView, this, new State());
                AddView(holder.ItemView);
            }
        }

        public abstract class Adapter
        {
            internal RecyclerView Recycler;

            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) { return 0; }
            /// <summary>
            /// Rebinds every item at once, while Android defers the update to the next layout pass.
            /// </summary>
            public void NotifyDataSetChanged() { Recycler?.Bind(); }
        }

        public abstract class ViewHolder
        {
            protected ViewHolder(View itemView) { ItemView = itemView; }

            public View ItemView { get; }
            public int AdapterPosition { get; internal set; }
        }

        public abstract class ItemDecoration
        {
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state) { }
        }

        public class State { }

        public abstract class LayoutManager { }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context) { }
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context) { SpanCount = spanCount; }

        public int SpanCount { get; }

        public void SetSpanSizeLookup(SpanSizeLookup lookup) { }

        public abstract class SpanSizeLookup
        {
            public abstract int GetSpanSize(int position);
        }
    }
}

namespace Android.Support.Design.Widget
{
    public class NavigationView : ViewGroup
    {
        public NavigationView(Context context) : base(context) { }
    }

    public class AppBarLayout : ViewGroup
    {
        public AppBarLayout(Context context) : base(context) { }

        public void SetExpanded(bool expanded) { }
    }
}
