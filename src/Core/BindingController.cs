/*
 * Ties one frame to one view per binder. FrameBinder calls TryBind through IBindingController,
 * which checks the pair's types, stores them, asks CanBind and only then runs the subclass's Bind.
 * Bind attaches handlers through the Subscribe helpers, and each helper records how to detach in a
 * shared list. Unbind clears IsBinded and runs that list, so a subclass that attached only through
 * the helpers needs no Unbind of its own. MessageBus is a process-wide table of handlers keyed by
 * message type, joined by SubscribeOn and reached by Publish.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace SolmeTix
{
    /// <summary>
    /// What FrameBinder sees of a binder.
    /// </summary>
    public interface IBindingController
    {
        /// <summary>Binds when the view and frame types fit and the binder can bind them.</summary>
        bool TryBind(object view, object frame);

        /// <summary>
        /// FrameBinder.Unbind calls Unbind only on binders where this is true.
        /// </summary>
        bool NeedUnbind { get; }

        void Unbind();
    }

    /// <summary>
    /// Base of the binders that tie a frame of type TFrame to a view of type TView.
    /// </summary>
    public abstract class BindingController<TView, TFrame> : IBindingController
    {
        /// <summary>
        /// Detach actions added by the Subscribe helpers during Bind and emptied by Unbind.
        /// </summary>
        private readonly List<Action> _releases = new List<Action>();

        protected TView View { get; private set; }

        protected TFrame Frame { get; private set; }

        protected bool IsBinded { get; private set; }

        protected virtual bool NeedUnbind => true;

        protected virtual bool CanBind => true;

        protected abstract void Bind();

        /// <summary>Releases what the Subscribe helpers attached.</summary>
        protected virtual void Unbind()
        {
            IsBinded = false;
            // Copying and clearing before running lets a release subscribe or unbind again without
            // changing the list being walked, and makes a second Unbind run nothing.
            var releases = _releases.ToArray();
            _releases.Clear();
            foreach (var release in releases)
                release();
        }

        protected void SubscribeOnPropertyChanged(INotifyPropertyChanged source, string propertyName, Action action)
        {
            PropertyChangedEventHandler handler = (sender, e) =>
            {
                // A null or empty name means every property changed, so the action runs then as
                // well.
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == propertyName)
                    action();
            };
            source.PropertyChanged += handler;
            // The release removes the same delegate instance, which is why the handler is held in
            // a local.
            _releases.Add(() => source.PropertyChanged -= handler);
        }

        /// <summary>
        /// Runs the action on each collection change of the provider's DataSource, following the
        /// provider to a new DataSource.
        /// </summary>
        protected void SubscribeOnDataSourceChanged(IDataSourceProvider provider, Action action)
        {
            // Holds the collection currently subscribed; it stays null while DataSource does not
            // implement INotifyCollectionChanged, and then no changes are reported.
            INotifyCollectionChanged current = null;
            NotifyCollectionChangedEventHandler handler = (sender, e) => action();

            void Follow()
            {
                if (current != null)
                    current.CollectionChanged -= handler;
                current = provider.DataSource as INotifyCollectionChanged;
                if (current != null)
                    current.CollectionChanged += handler;
            }

            // Subscribes to the present DataSource and re-follows when DataSource is replaced; the
            // replacement itself does not run the action, only later collection changes do.
            Follow();
            SubscribeOnPropertyChanged(provider, nameof(IDataSourceProvider.DataSource), Follow);
            // Reads current when it runs, so it detaches from the last collection followed, not
            // the first.
            _releases.Add(() =>
            {
                if (current != null)
                    current.CollectionChanged -= handler;
            });
        }

        protected void SubscribeOn<TMessage>(Action<TMessage> action)
        {
            // The bus's unsubscribe action becomes a release, so the subscription ends with
            // Unbind.
            _releases.Add(MessageBus.Subscribe(action));
        }

        protected void Publish<TMessage>(TMessage message)
        {
            MessageBus.Publish(message);
        }

        bool IBindingController.TryBind(object view, object frame)
        {
            if (!(view is TView typedView) || !(frame is TFrame typedFrame))
                return false;

            // View and Frame are set before CanBind so that CanBind can inspect them. If CanBind
            // is false they stay set, but IsBinded stays false, Bind never runs and FrameBinder
            // does not keep this binder.
            View = typedView;
            Frame = typedFrame;
            if (!CanBind)
                return false;

            // Set before Bind, so code that Bind reaches already sees the binder as bound.
            IsBinded = true;
            Bind();
            return true;
        }

        bool IBindingController.NeedUnbind => NeedUnbind;

        void IBindingController.Unbind()
        {
            Unbind();
        }
    }

    /// <summary>
    /// The one in-process message bus: every subscriber of a message type hears each message
    /// published with that type.
    /// </summary>
    internal static class MessageBus
    {
        /// <summary>
        /// Keyed by the exact type argument: a message published as a base type does not reach
        /// subscribers of a derived type, nor the reverse.
        /// </summary>
        private static readonly Dictionary<Type, List<Delegate>> _subscribers = new Dictionary<Type, List<Delegate>>();

        public static Action Subscribe<TMessage>(Action<TMessage> action)
        {
            lock (_subscribers)
            {
                if (!_subscribers.TryGetValue(typeof(TMessage), out var list))
                    _subscribers[typeof(TMessage)] = list = new List<Delegate>();
                list.Add(action);
            }

            return () =>
            {
                lock (_subscribers)
                    _subscribers[typeof(TMessage)].Remove(action);
            };
        }

        public static void Publish<TMessage>(TMessage message)
        {
            Delegate[] subscribers;
            lock (_subscribers)
            {
                if (!_subscribers.TryGetValue(typeof(TMessage), out var list))
                    return;
                // Handlers run on a snapshot outside the lock. A handler can therefore subscribe,
                // unsubscribe or publish without deadlock, and one added during this call does not
                // hear this message.
                subscribers = list.ToArray();
            }

            // The cast holds because only Action<TMessage> delegates are stored under
            // typeof(TMessage).
            foreach (Action<TMessage> subscriber in subscribers)
                subscriber(message);
        }
    }
}
