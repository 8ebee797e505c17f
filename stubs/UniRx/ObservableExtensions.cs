// Stand-in for UniRx's ObservableExtensions: Subscribe with actions. An error with no onError
// given is thrown again where it was raised.
using System;
using UniRx.Operators;

namespace UniRx
{
    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source)
        {
            return source.Subscribe(new ActionObserver<T>(null, ActionObserver<T>.Rethrow, null));
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new ActionObserver<T>(onNext, ActionObserver<T>.Rethrow, null));
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            return source.Subscribe(new ActionObserver<T>(onNext, onError, null));
        }
    }
}
