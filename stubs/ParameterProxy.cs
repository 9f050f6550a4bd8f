// Stands in for the maker's shared assembly Lornevia.CommonAndInterfaces, which can't be had here:
// parameter proxies, which raise an event for each value that the parameter server sends.
using System;
using System.Collections.Generic;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;

namespace Lornevia.CommonAndInterfaces.Utility.Parameter.User
{
    public class ParameterProxy
    {
        public class ValueChangeEventArgs : EventArgs
        {
            public object parameterValue;
        }

        public event EventHandler<ValueChangeEventArgs> ValueChangeEvent;

        internal string Name { get; private set; }

        public ParameterProxy Initialize(string name)
        {
            Name = name;
            return this;
        }

        internal void OnValueChange(object value)
        {
            EventHandler<ValueChangeEventArgs> handler = ValueChangeEvent;
            if (handler != null)
                handler(this, new ValueChangeEventArgs { parameterValue = value });
        }
    }

    public class StringParameterProxy : ParameterProxy
    {
    }

    /// <summary>
    /// The proxies of one component, subscribed together with the parameter server.
    /// </summary>
    public class ParameterProxySet
    {
        private readonly IParameterServer _server;
        private readonly List<ParameterProxy> _proxies = new List<ParameterProxy>();

        public ParameterProxySet(IParameterServer server)
        {
            _server = server;
        }

        public void Add(ParameterProxy proxy)
        {
            _proxies.Add(proxy);
        }

        public void Subscribe(string scope)
        {
            foreach (ParameterProxy proxy in _proxies)
                _server.Subscribe(proxy.Name, scope, proxy.OnValueChange);
        }

        /// <summary>Stops what Subscribe started; without a server nothing was started.</summary>
        public void Unsubscribe()
        {
            if (_server == null)
                return;
            foreach (ParameterProxy proxy in _proxies)
                _server.Unsubscribe(proxy.Name, proxy.OnValueChange);
        }
    }
}
