// Stand-in for FreshMvvm's IoC container: registered instances and types, optionally by name, and
// constructor injection for everything it builds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FreshMvvm
{
	public class FreshIOC
	{
		readonly Dictionary<(Type, string), Func<object>> _registrations = new Dictionary<(Type, string), Func<object>>();

		public static FreshIOC Container { get; } = new FreshIOC();

		public void Register<TInterface>(TInterface instance, string name = "") where TInterface : class =>
			_registrations[(typeof(TInterface), name)] = () => instance;

		/// <summary>
		/// One instance, built on first use, serves every later resolve.
		/// </summary>
		public void Register<TInterface, TImplementation>() where TImplementation : TInterface
		{
			var instance = new Lazy<object>(() => Resolve(typeof(TImplementation)));
			_registrations[(typeof(TInterface), string.Empty)] = () => instance.Value;
		}

		public T Resolve<T>(string name = "") => (T)Resolve(typeof(T), name);

		public object Resolve(Type type, string name = "")
		{
			if (_registrations.TryGetValue((type, name), out var create))
			{
				return create();
			}
			if (type.GetTypeInfo().IsInterface || type.GetTypeInfo().IsAbstract)
			{
				throw new InvalidOperationException($"Nothing is registered for {type.FullName} '{name}'.");
			}
			// The widest constructor wins; each of its parameters is resolved in turn.
			var constructor = type.GetTypeInfo().DeclaredConstructors
				.Where(candidate => candidate.IsPublic && !candidate.IsStatic)
				.OrderByDescending(candidate => candidate.GetParameters().Length)
				.First();
			return constructor.Invoke(constructor.GetParameters().Select(parameter => Resolve(parameter.ParameterType)).ToArray());
		}
	}
}
