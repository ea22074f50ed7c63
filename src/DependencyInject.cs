/*
 * Holds the app start-up entry point and extension helpers for elements. Run starts the runner
 * with the platform module placed ahead of the caller's modules. The element helpers pass binding
 * calls on to FrameBinder. The tree helpers walk logical children, which VisualTreeHelper fetches
 * by reflection.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;

namespace SolmeTix
{
    public static class Bootstrapper
    {
        public static void Run(params Module[] modules)
        {
            // Prepend puts the platform module first, so the caller's modules come after it. A
            // call with no modules still runs the platform module.
            new BootstrapperRunner().Run(modules.Prepend(new SolmeTix.MAUI.PlatformModule()).ToArray());
        }
    }


}

namespace System
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using SolmeTix;
    using Microsoft.Maui.Controls;

    public static class ElementExtensionMethods
    {
        public static void BindFrame(this Element element, object viewModel)
        {
            SolmeTix.FrameBinder.Bind(element, viewModel);
        }

        public static void UnbindFrame(this Element element)
        {
            SolmeTix.FrameBinder.Unbind(element);
        }

        public static bool IsBinded(this Element element)
        {
            return SolmeTix.FrameBinder.IsViewBinded(element);
        }

        public static object GetBindedFrame(this Element element)
        {
            return SolmeTix.FrameBinder.GetBindedFrame(element);
        }
    }

    public static class VisualTreeExtentionMethods
    {
        /// <summary>
        /// Depth-first search in child order. Each child is tested before its own descendants, and
        /// the first match ends the whole walk.
        /// </summary>
        public static T FindChild<T>(this Element parent) where T : Element
        {
            if (parent == null) throw new ArgumentNullException();

            var children = VisualTreeHelper.GetChildren(parent);
            for (var i = 0; i < children.Count; i++)
            {
                var child = children[i];
                if (child is T) return (T)child;
                var childOfChild = FindChild<T>(child);
                if (childOfChild != null) return childOfChild;
            }

            return null;
        }
        private static void CollectChildrenInternal<T>(this Element parent, System.Collections.Generic.List<T> children) where T : Element
        {
            var collection = VisualTreeHelper.GetChildren(parent);
            for (var i = 0; i < collection.Count; i++)
            {
                var child = collection[i];
                if (child == null) continue;
                // A matching element is collected without searching inside it, so a match nested
                // within another match is not returned.
                if (child is T) children.Add((T)child);
                else child.CollectChildrenInternal(children);
            }
        }

        public static System.Collections.Generic.List<T> FindChildren<T>(this Element parent) where T : Element
        {
            if (parent == null) throw new ArgumentNullException();
            var result = new System.Collections.Generic.List<T>();
            parent.CollectChildrenInternal(result);
            return result;
        }

        public static System.Collections.Generic.IEnumerable<Element> GetChildren(this Element parent)
        {
            return VisualTreeHelper.GetChildren(parent);
        }

        /// <summary>
        /// Resolves the name through the element's name scope with FindByName instead of walking
        /// the tree.
        /// </summary>
        public static T FindChild<T>(this Element parent, string name) where T : Element
        {
            if (parent == null) throw new ArgumentNullException();
            return parent.FindByName<T>(name);
        }
    }

    public static class VisualTreeHelper
    {

        /// <summary>
        /// A single shared empty result for a null element, so that case allocates nothing.
        /// </summary>
        private static readonly ReadOnlyCollection<Element> _emptyChildren = new ReadOnlyCollection<Element>(new Element[0]);

        public static ReadOnlyCollection<Element> GetChildren(Element element)
        {
            if (element == null)
                return _emptyChildren;
            // Finds the property named LogicalChildren declared on Element and calls its getter on
            // this element. First throws if no such property exists. The as cast gives null when
            // the value is not a ReadOnlyCollection<Element>.
            return typeof(Element)
                .GetTypeInfo()
                .DeclaredProperties
                .First(x => x.Name == "LogicalChildren")
                .GetMethod
                .Invoke(element, null) as ReadOnlyCollection<Element>;
        }

    }
}
