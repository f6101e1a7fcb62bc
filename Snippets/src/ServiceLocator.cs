using System;
using System.Collections.Generic;
using System.Windows;
using Snippets;

/// <summary>
/// Method to manually manage dependency injection.
/// </summary>
static class ServiceLocator
{
    private static readonly Dictionary<Type, Type> _registeredServices =
        new Dictionary<Type, Type>();

    private static readonly Dictionary<Type, object> _instantiatedServices =
        new Dictionary<Type, object>();

    public static void Register<TInterface, TClass>()
        where TInterface : class
        where TClass : class, new()
    {
        // Registering the same interface twice throws, as Dictionary.Add rejects duplicate keys.
        _registeredServices.Add(typeof(TInterface), typeof(TClass));
    }

    public static TInterface Resolve<TInterface>() where TInterface : class
    {
        Type interfaceKey = typeof(TInterface);

        //See if we have an instantiated object
        object res;
        if (_instantiatedServices.TryGetValue(interfaceKey, out res))
        {
            return res as TInterface;
        }

        //See if the type has been registered yet
        Type registeredType;
        if (_registeredServices.TryGetValue(interfaceKey, out registeredType))
        {
            //We need to create an instance + track it, 
            res = Activator.CreateInstance(registeredType);
            _instantiatedServices[interfaceKey] = res;
            return res as TInterface;
        }

        throw new ApplicationException(string.Format("Type '{0}' has not been registered.", interfaceKey));
    }

    public static App CurrentApp()
    {
        return (App)Application.Current;
    }
}
