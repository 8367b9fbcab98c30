/*
 * Routes notifications by string token. Register keeps a callback list per token, NotifyColleagues
 * calls that token's callbacks in registration order with an optional argument, and Unregister
 * removes one callback.
 */
using System;
using System.Collections.Generic;
using PrinoTia.ViewModel.Mediator.Interfaces;

namespace PrinoTia.ViewModel.Mediator
{
    public sealed class Mediator : IMediator
    {
        #region Methods

        public void Register(string token, Action<object> callback)
        {
            if (!_callbacksByToken.ContainsKey(token))
            {
                var listCallbacks = new List<Action<object>>();
                listCallbacks.Add(callback);
                _callbacksByToken.Add(token, listCallbacks);
            }
            else
            {
                // A callback counts as a duplicate when its declaring type's full name and method
                // name match one already listed, so a second instance of the same class
                // registering the same method for this token is ignored.
                var isDuplicate = false;
                foreach (var action in _callbacksByToken[token])
                    if (action.Method.DeclaringType.FullName + "." + action.Method.Name ==
                        callback.Method.DeclaringType.FullName + "." + callback.Method.Name)
                        isDuplicate = true;

                if (!isDuplicate)
                    _callbacksByToken[token].Add(callback);
            }
        }

        public void Unregister(string token, Action<object> callback)
        {
            // Removal uses delegate equality, and the token's list stays in the dictionary even
            // when it becomes empty.
            if (_callbacksByToken.ContainsKey(token))
                _callbacksByToken[token].Remove(callback);
        }

        public void NotifyColleagues(string token)
        {
            NotifyColleagues(token, null);
        }

        public void NotifyColleagues(string token, object args)
        {
            if (_callbacksByToken.ContainsKey(token))
            {
                // A callback that adds a new callback or unregisters on this same token during the
                // loop changes the list being enumerated, which makes List throw.
                foreach (var callback in _callbacksByToken[token])
                {
                    callback(args);
                }
            }
        }

        #endregion

        #region Fields

        private readonly IDictionary<string, List<Action<object>>> _callbacksByToken =
            new Dictionary<string, List<Action<object>>>();

        #endregion
    }
}
