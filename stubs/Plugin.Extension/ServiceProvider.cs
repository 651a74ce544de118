// Stand-in for the maker's Plugin.Extension library: the plug-in's dependency container and the start of its operations.
using System;
using System.Reactive.Disposables;
using Ninject;
using Serilog;

namespace Plugin.Extension
{
	public static class ServiceProvider
	{
		private static readonly StandardKernel Kernel = new StandardKernel();

		public static IKernel Container => Kernel;

		public static void AddDependency<TInterface, TImplementation>() where TImplementation : TInterface =>
			Kernel.Bind(typeof(TInterface), x => Kernel.Create(typeof(TImplementation)));

		public static void AddDependency<T>(Func<IKernel, T> factory) => Kernel.Bind(typeof(T), x => factory(x));

		/// <summary>Один экземпляр на контейнер</summary>
		public static void AddInScope<TInterface, TImplementation>() where TImplementation : TInterface
		{
			var instance = new Lazy<object>(() => Kernel.Create(typeof(TImplementation)));
			Kernel.Bind(typeof(TInterface), x => instance.Value);
		}

		/// <summary>Создаёт операцию T(disposables, logger) и добавляет её в disposables</summary>
		public static void AddOperation<T>(this CompositeDisposable disposables, ILogger logger) where T : IDisposable =>
			disposables.Add((T)Activator.CreateInstance(typeof(T), disposables, logger));
	}
}
