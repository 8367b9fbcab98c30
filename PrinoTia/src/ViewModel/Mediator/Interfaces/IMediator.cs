/*
 * Routes messages by string token. Callbacks register and unregister per token, and
 * NotifyColleagues sends a token, with or without an argument.
 */
using System;

namespace PrinoTia.ViewModel.Mediator.Interfaces
{
    public interface IMediator
    {
        void Register(string token, Action<object> callback);
        void Unregister(string token, Action<object> callback);
        void NotifyColleagues(string token);
        void NotifyColleagues(string token, object args);
    }
}
