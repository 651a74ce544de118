// Stand-in for Ninject: a kernel of bindings to a factory; a bound type gets its greediest public constructor,
// and a Func<T> parameter is a call back into the kernel.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ninject
{
	public interface IKernel
	{
		T Get<T>();
		T TryGet<T>();
	}

	public class StandardKernel : IKernel
	{
		private readonly Dictionary<Type, Func<IKernel, object>> _bindings = new Dictionary<Type, Func<IKernel, object>>();

		public void Bind(Type service, Func<IKernel, object> factory) => _bindings[service] = factory;

		public T TryGet<T>() => (T)TryGet(typeof(T));

		public T Get<T>() => (T)Get(typeof(T));

		public Func<T> Callback<T>() => Get<T>;

		public object Create(Type implementation)
		{
			var constructor = implementation.GetConstructors().OrderByDescending(x => x.GetParameters().Length).First();
			return constructor.Invoke(constructor.GetParameters().Select(x => Resolve(x.ParameterType)).ToArray());
		}

		private object TryGet(Type service) => _bindings.TryGetValue(service, out var factory) ? factory(this) : null;

		private object Get(Type service) => _bindings.ContainsKey(service) ? TryGet(service) : throw new InvalidOperationException($"No binding for {service}");

		private object Resolve(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Func<>)
			? GetType().GetMethod(nameof(Callback)).MakeGenericMethod(type.GetGenericArguments()).Invoke(this, null)
			: Get(type);
	}
}
