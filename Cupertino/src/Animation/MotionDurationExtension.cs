using System;
using Avalonia;
using Avalonia.Data;

namespace Cupertino.Animation;

/// <summary>Provides a transition duration, in milliseconds, as a binding.</summary>
public sealed class MotionDurationExtension(double milliseconds)
{
    public BindingBase ProvideValue(IServiceProvider? serviceProvider) => new Constant(TimeSpan.FromMilliseconds(milliseconds)).ToBinding();

    private sealed class Constant(TimeSpan value) : IObservable<TimeSpan>
    {
        public IDisposable Subscribe(IObserver<TimeSpan> observer)
        {
            observer.OnNext(value);
            return Disposable.Instance;
        }
    }

    private sealed class Disposable : IDisposable
    {
        public static readonly Disposable Instance = new();
        public void Dispose() { }
    }
}
