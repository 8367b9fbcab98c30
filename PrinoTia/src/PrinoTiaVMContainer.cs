using System;
using System.Collections.Generic;

namespace PrinoTia
{
    /// <summary>
    /// Holds the view model published for each interface; the views take theirs from here and are
    /// told when it is added or removed.
    /// </summary>
    public static class PrinoTiaVMContainer
    {
        private static readonly Dictionary<Type, object> _viewModels = new Dictionary<Type, object>();

        private static readonly Dictionary<Type, List<Action<ViewModelEventEnum, object>>> _changeHandlers =
            new Dictionary<Type, List<Action<ViewModelEventEnum, object>>>();

        /// <summary>
        /// The view model published for T, or the default when none is.
        /// </summary>
        public static T Get<T>()
        {
            return _viewModels.TryGetValue(typeof(T), out var viewModel) ? (T)viewModel : default;
        }

        public static void RegisterForChanges<T>(Action<ViewModelEventEnum, object> handler)
        {
            if (!_changeHandlers.TryGetValue(typeof(T), out var handlers))
            {
                handlers = new List<Action<ViewModelEventEnum, object>>();
                _changeHandlers.Add(typeof(T), handlers);
            }

            handlers.Add(handler);
        }

        /// <summary>
        /// Publishes the view model for T in place of any earlier one.
        /// </summary>
        public static void Add<T>(T viewModel)
        {
            _viewModels[typeof(T)] = viewModel;
            Notify(typeof(T), ViewModelEventEnum.Added, viewModel);
        }

        public static void Remove<T>()
        {
            if (_viewModels.Remove(typeof(T), out var viewModel))
            {
                Notify(typeof(T), ViewModelEventEnum.Removed, viewModel);
            }
        }

        private static void Notify(Type type, ViewModelEventEnum viewModelEvent, object viewModel)
        {
            if (!_changeHandlers.TryGetValue(type, out var handlers))
            {
                return;
            }

            foreach (var handler in handlers)
            {
                handler(viewModelEvent, viewModel);
            }
        }
    }
}
