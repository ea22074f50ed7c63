// Stand-in for the iOS toolkit (UIKit, Foundation, CoreGraphics), which exists only on an iOS
// host: the members that the editors' keyboard binding calls, kept plain. A finger's press on a
// bar button is UIBarButtonItem.Press, which whoever plays the finger (a test) calls.
using System;

namespace CoreGraphics
{
    public struct CGRect
    {
        public CGRect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; }

        public double Y { get; }

        public double Width { get; }

        public double Height { get; }
    }
}

namespace Foundation
{
    public class NSObject : IDisposable
    {
        /// <summary>Releases the native object; nothing is held here.</summary>
        public void Dispose()
        {
        }
    }
}

namespace UIKit
{
    using System.Collections.Generic;
    using CoreGraphics;
    using Foundation;

    [Flags]
    public enum UIViewAutoresizing
    {
        None = 0,
        FlexibleWidth = 2,
    }

    public enum UIReturnKeyType
    {
        Default,
        Go,
        Google,
        Join,
        Next,
        Route,
        Search,
        Send,
        Yahoo,
        Done,
        EmergencyCall,
        Continue,
    }

    public enum UIBarStyle
    {
        Default,
        Black,
    }

    public enum UIBarButtonSystemItem
    {
        Done,
        FlexibleSpace,
    }

    public enum UIBarButtonItemStyle
    {
        Plain,
        Done,
    }

    public class UIView : NSObject
    {
        private readonly List<UIView> _subviews = new List<UIView>();

        public UIView()
        {
        }

        public UIView(CGRect frame)
        {
            Frame = frame;
        }

        public CGRect Frame { get; set; }

        public CGRect Bounds => new CGRect(0, 0, Frame.Width, Frame.Height);

        public UIViewAutoresizing AutoresizingMask { get; set; }

        public UIView Superview { get; private set; }

        public UIView[] Subviews => _subviews.ToArray();

        public void AddSubview(UIView view)
        {
            view.RemoveFromSuperview();
            _subviews.Add(view);
            view.Superview = this;
        }

        public void RemoveFromSuperview()
        {
            Superview?._subviews.Remove(this);
            Superview = null;
        }

        /// <summary>The keyboard takes its input views anew; nothing is drawn here.</summary>
        public void ReloadInputViews()
        {
        }
    }

    public class UITextField : UIView
    {
        public UIView InputAccessoryView { get; set; }

        public UIReturnKeyType ReturnKeyType { get; set; }
    }

    public class UITextView : UIView
    {
        public UIView InputAccessoryView { get; set; }

        public UIReturnKeyType ReturnKeyType { get; set; }
    }

    public class UIBarButtonItem : NSObject
    {
        public UIBarButtonItem(UIBarButtonSystemItem systemItem)
        {
        }

        public UIBarButtonItem(string title, UIBarButtonItemStyle style, EventHandler handler)
        {
            Title = title;
            Clicked += handler;
        }

        public event EventHandler Clicked;

        public string Title { get; set; }

        /// <summary>What a finger's press on the button does.</summary>
        public void Press()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class UIToolbar : UIView
    {
        public UIBarStyle BarStyle { get; set; }

        public UIBarButtonItem[] Items { get; set; } = Array.Empty<UIBarButtonItem>();

        /// <summary>Takes the standard height of a toolbar.</summary>
        public void SizeToFit()
        {
            Frame = new CGRect(Frame.X, Frame.Y, Frame.Width, 44);
        }
    }
}
