// Stand-in for Android.Views and Android.Widget: views that keep their state, inflated from the app's Resources/.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Gone = 8 }

    public enum ScrollbarStyles { OutsideOverlay = 0x2000000 }

    public class View
    {
        internal string LayoutGravity;
        internal ViewGroup Parent;

        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public Android.Content.Res.Resources Resources => Context.Resources;
        /// <summary>
        /// Height is always 0 in this stub, unlike Android, where it is the laid-out height in
        /// pixels.
        /// </summary>
        public virtual int Height => 0;

        public event EventHandler Click;
        public event EventHandler LongClick;

        internal bool Tap(bool longTap)
        {
            var handler = longTap ? LongClick : Click;
            handler?.Invoke(this, EventArgs.Empty);
            return handler != null;
        }

        public virtual View FindViewById(int id) { return Id == id ? this : null; }
        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        /// <summary>
        /// A child that already has a parent is added again here without complaint, unlike Android,
        /// which throws an IllegalStateException.
        /// </summary>
        public void AddView(View child)
        {
            child.Parent = this;
            Children.Add(child);
        }

        public void RemoveAllViews() { Children.Clear(); }

        public override View FindViewById(int id)
        {
            return base.FindViewById(id) ?? Children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);
        }
    }

    public class LayoutInflater
    {
        readonly Context _context;

        LayoutInflater(Context context) { _context = context; }

        public static LayoutInflater From(Context context) { return new LayoutInflater(context); }

        /// <summary>
        /// This stub returns the inflated view even when attachToRoot is true, unlike Android,
        /// which then returns the root.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Device.Inflate(_context, resource);
            if (attachToRoot)
                root.AddView(view);
            return view;
        }
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
        IMenuItem Add(int titleRes);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetTitle(string title);
    }

    internal class MenuItem : IMenuItem
    {
        internal string Title, Icon;
        internal Android.Support.V4.View.ActionProvider ActionProvider;
        internal View ActionView;

        public int ItemId { get; set; }
        public IMenuItem SetIcon(int iconRes) { Icon = Device.ResourceName("Drawable", iconRes); return this; }
        public IMenuItem SetTitle(string title) { Title = title; return this; }
    }

    internal class Menu : IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();
        readonly Context _context;

        internal Menu(Context context) { _context = context; }

        public IMenuItem FindItem(int id) { return Items.FirstOrDefault(i => i.ItemId == id); }

        public IMenuItem Add(int titleRes)
        {
            var item = new MenuItem { Title = _context.GetString(titleRes) };
            Items.Add(item);
            return item;
        }
    }

    public class MenuInflater
    {
        public MenuInflater(Context context) { }

        public void Inflate(int menuRes, IMenu menu)
        {
            foreach (var element in Device.Load("menu", "Menu", menuRes).Elements())
            {
                var id = Device.Attr(element, "id");
                ((Menu)menu).Items.Add(new MenuItem
                {
                    ItemId = Device.ResourceId("Id", id.Substring(id.IndexOf('/') + 1)),
                    Title = Device.Attr(element, "title"),
                    Icon = Device.Attr(element, "icon")?.Replace("@drawable/", "")
                });
            }
        }
    }
}

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
        public string Text { get; internal set; }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum ToastLength { Short, Long }

    public class Toast
    {
        string _text;

        /// <summary>
        /// Duration is ignored here, unlike Android, where it sets how long the toast stays shown.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) { return new Toast { _text = text }; }

        public void Show() { Device.Toast = _text; }
    }

    public class TextView : View
    {
        string _text;

        public TextView(Context context) : base(context) { }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                OnTextSet(value);
            }
        }

        internal virtual void OnTextSet(string text) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }

        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

        internal override void OnTextSet(string text)
        {
            TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs { Text = text });
        }
    }

    public class ImageView : View
    {
        internal string Source;
        internal byte[] Image;

        public ImageView(Context context) : base(context) { }

        /// <summary>
        /// The filter is ignored here, so the image is never tinted, unlike Android.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { }
    }
}
