/*
 * Walks MAUI element trees through the logical children that Element exposes, which are read by
 * reflection. It clears binding contexts recursively and searches descendants by type or by name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
 using System.Linq;
using System.Reflection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace SolmeTix.MAUI.Presentation
{
    public static class ViewExtensionMethods
    {
        public static void UnbindAllChildren(this IView view)
        {
            // Binding contexts are cleared top-down, but the walk only descends through Layout,
            // ContentView and ScrollView, so children of any other container keep theirs.
            if (view is null)
                return;

            if (view is BindableObject bindableObject)
                bindableObject.BindingContext = null;

            if (view is Layout layout)
            {
                foreach (var child in layout)
                {
                    child.UnbindAllChildren();
                }
            }
            else if (view is ContentView contentView
                && contentView.Content != null)
            {
                contentView.Content.UnbindAllChildren();
            }
            else if (view is ScrollView scrollView
                && scrollView.Content != null)
            {
                scrollView.Content.UnbindAllChildren();
            }            
        }
    }

    public static class VisualTreeExtentionMethods
    {
        /// <summary>
        /// Depth-first pre-order search: each child is tested before its own subtree, so the first
        /// match in document order wins. Throws on a null parent and returns null when nothing
        /// matches.
        /// </summary>
        public static T? FindChild<T>(this Element parent) where T: Element
        {
            if (parent == null)
                throw new ArgumentNullException();

            var children = VisualTreeHelper.GetChildren(parent);

            for (int i = 0; i < children.Count; i++)
            {
                Element? child = children[i];
                if (child != null && child is T)
                    return (T)child;

                T? childOfChild = child!.FindChild<T>();
                if (childOfChild != null)
                    return childOfChild;
            }

            return null;
        }

        /// <summary>
        /// Matching elements are added but not descended into. With T as Label, a layout holding a
        /// Label and a Grid containing a Label yields both labels, but any Label nested under a
        /// matched Label is skipped.
        /// </summary>
        private static void CollectChildrenInternal<T>(
            this Element parent, List<T> children) where T: Element
        {
            var allChildren = VisualTreeHelper.GetChildren(parent);

            for (int i = 0; i < allChildren.Count; i++)
            {
                Element? child = allChildren[i];
                if (child != null && child is T)
                {
                    children.Add((T)child);
                }
                else
                {
                    CollectChildrenInternal(child!, children);
                }
            }
        }

        public static List<T> FindChildren<T>(this Element parent) where T: Element
        {
            if (parent == null)
                throw new ArgumentNullException();
            var result = new List<T>();
            CollectChildrenInternal(parent, result);
            return result;
        }

        public static IEnumerable<Element?> GetChildren(this Element parent)
        {
            return VisualTreeHelper.GetChildren(parent);
        }

		/// <summary>
		/// Unlike the type search, this looks the name up with FindByName in the parent's name
		/// scope instead of walking children.
		/// </summary>
		public static T? FindChild<T>(this Element parent, string name)
			where T : Element
		{
			if (parent == null)
				throw new ArgumentNullException();

			return parent.FindByName<T>(name);
		}
    }

    public static class VisualTreeHelper
    {
        /// <summary>
        /// One shared empty collection is returned for every null or unreadable case, so callers
        /// can iterate without null checks.
        /// </summary>
        private static readonly ReadOnlyCollection<Element> _emptyChildren = new(new List<Element>());

        public static ReadOnlyCollection<Element> GetChildren(Element element)
        {
            if (element == null) 
                return _emptyChildren;

            // The property is looked up by reflection on every call, and the collection it returns
            // is handed back directly.
            var method = typeof(Element)
                .GetTypeInfo()
                .DeclaredProperties
                .First(x => x.Name == "LogicalChildren");

            var getMethod = method.GetMethod;
            if (getMethod == null) 
                return _emptyChildren;

            return (getMethod.Invoke(element, null) 
                as ReadOnlyCollection<Element>)!;
        }
    }
}
