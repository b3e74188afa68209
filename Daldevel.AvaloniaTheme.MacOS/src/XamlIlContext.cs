// The compiled-XAML context that the hand-written builders of MacOsTheme and CheckBoxStyles create
// through CreateContext. Avalonia's XAML compiler emits its own CompiledAvaloniaXaml.XamlIlContext as an
// internal type into each compiled assembly, so the builders' one is written here, outside that
// namespace, with the members the builders use.
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.XamlIl.Runtime;

namespace Daldevel.AvaloniaTheme.MacOS
{
    internal abstract class XamlIlContext
    {
        /// <summary>
        /// The service provider a builder hands to markup extensions: it serves the root object, the
        /// parent stack (its own parents, then the caller's), the target property and the name scope.
        /// </summary>
        internal sealed class Context<TTarget> : IServiceProvider, IRootObjectProvider,
            IAvaloniaXamlIlParentStackProvider, IProvideValueTarget
        {
            private readonly IServiceProvider _sp;
            private readonly List<object> _parents = new List<object>();

            public TTarget RootObject;
            public object IntermediateRoot;
            public object ProvideTargetProperty;
            public INameScope AvaloniaNameScope;

            public Context(IServiceProvider sp)
            {
                _sp = sp;
                if (sp?.GetService(typeof(IRootObjectProvider)) is IRootObjectProvider root && root.RootObject is TTarget target)
                    RootObject = target;
                AvaloniaNameScope = sp?.GetService(typeof(INameScope)) as INameScope ?? new NameScope();
            }

            object IRootObjectProvider.RootObject => RootObject;
            object IRootObjectProvider.IntermediateRootObject => IntermediateRoot;
            object IProvideValueTarget.TargetObject => _parents.Count > 0 ? _parents[^1] : null;
            object IProvideValueTarget.TargetProperty => ProvideTargetProperty;

            public IEnumerable<object> Parents
            {
                get
                {
                    IEnumerable<object> outer = (_sp?.GetService(typeof(IAvaloniaXamlIlParentStackProvider)) as IAvaloniaXamlIlParentStackProvider)?.Parents
                        ?? Enumerable.Empty<object>();
                    return Enumerable.Reverse(_parents).Concat(outer);
                }
            }

            public void PushParent(object parent) => _parents.Add(parent);

            public void PopParent() => _parents.RemoveAt(_parents.Count - 1);

            public object GetService(Type serviceType)
            {
                if (serviceType == typeof(IRootObjectProvider) || serviceType == typeof(IAvaloniaXamlIlParentStackProvider)
                    || serviceType == typeof(IProvideValueTarget))
                    return this;
                if (serviceType == typeof(INameScope))
                    return AvaloniaNameScope;
                return _sp?.GetService(serviceType);
            }
        }
    }
}
