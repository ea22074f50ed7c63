using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SolmeTix
{
    /// <summary>
    /// Binds frames to views through the binders that the modules registered.
    /// </summary>
    public static class FrameBinder
    {
        private static readonly ConditionalWeakTable<object, Binding> _bindings = new ConditionalWeakTable<object, Binding>();

        internal static List<Func<IBindingController>> Controllers = new List<Func<IBindingController>>();

        /// <summary>
        /// Binds every registered binder whose view and frame types fit, in registration order;
        /// a view bound to another frame is unbound from it first.
        /// </summary>
        public static void Bind(object view, object frame)
        {
            if (IsViewBinded(view))
                Unbind(view);

            var binding = new Binding(frame);
            _bindings.AddOrUpdate(view, binding);
            foreach (var factory in Controllers)
            {
                var controller = factory();
                if (controller.TryBind(view, frame))
                    binding.Controllers.Add(controller);
            }
        }

        public static void Unbind(object view)
        {
            if (!_bindings.TryGetValue(view, out var binding))
                return;

            _bindings.Remove(view);
            foreach (var controller in binding.Controllers)
            {
                if (controller.NeedUnbind)
                    controller.Unbind();
            }
        }

        public static bool IsViewBinded(object view)
        {
            return _bindings.TryGetValue(view, out _);
        }

        public static object GetBindedFrame(object view)
        {
            return _bindings.TryGetValue(view, out var binding) ? binding.Frame : null;
        }

        private class Binding
        {
            public readonly object Frame;
            public readonly List<IBindingController> Controllers = new List<IBindingController>();

            public Binding(object frame)
            {
                Frame = frame;
            }
        }
    }
}
