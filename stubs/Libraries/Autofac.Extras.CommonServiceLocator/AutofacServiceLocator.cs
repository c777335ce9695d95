// Replacement of the Autofac.Extras.CommonServiceLocator library (not served here): the members CymeVel calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using CommonServiceLocator;

namespace Autofac.Extras.CommonServiceLocator
{
	/// <summary>A service locator that resolves from an Autofac container.</summary>
	public class AutofacServiceLocator : ServiceLocatorImplBase
	{
		private readonly IComponentContext _container;

		public AutofacServiceLocator(IComponentContext container)
		{
			_container = container ?? throw new ArgumentNullException(nameof(container));
		}

		protected override object DoGetInstance(Type serviceType, string key)
			=> key == null ? _container.Resolve(serviceType) : _container.ResolveNamed(key, serviceType);

		protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
			=> ((IEnumerable<object>)_container.Resolve(typeof(IEnumerable<>).MakeGenericType(serviceType))).ToList();
	}
}
