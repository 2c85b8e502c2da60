using System;
using System.Threading;

namespace QUARONEX.LibGo.Helpers;

public class DisposeWithAction : IDisposable
{
    private readonly Action disposeAction;

    public DisposeWithAction(Action disposeAction)
    {
        this.disposeAction = disposeAction;
    }

    public void Dispose()
    {
        disposeAction.Invoke();
    }
}

public static class DisposeHelper
{
    /// <summary>
    /// Combines two disposables into a disposable so that both instances will always get disposed, even in case of exceptions.
    /// </summary>
    public static IDisposable Create(this IDisposable a, IDisposable b)
    {
        // Null inputs are dropped. If both are null, the result is null.
        if(a == null)return b;
        if(b == null)return a;
        return new DisposePair(a, b);
    }

    /// <summary>
    /// Combines three disposables into a disposable so that all instances will always get disposed, even in case of exceptions.
    /// </summary>
    public static IDisposable Create(IDisposable a, IDisposable b, IDisposable c)
    {
        // Nests pairs, so a, b and c are disposed in that order.
        return Create(Create(a, b), c);
    }

    public static IDisposable Create<T>(T[] disposables) where T : IDisposable
    {
        return new DisposeArrayItems<T>(disposables);
    }

    private sealed class DisposePair : IDisposable{
        private readonly IDisposable a;
        private readonly IDisposable b;

        public DisposePair(IDisposable a, IDisposable b){
            this.a = a;
            this.b = b;
        }

        public void Dispose(){
            try{
                a.Dispose();
            }finally{
                b.Dispose();
            }
        }
    }
}

public class DisposeArrayItems<T> : IDisposable where T : IDisposable
{
    T[]? array;

    public DisposeArrayItems(T[]? array)
    {
        this.array = array;
    }

    public void Dispose()
    {
        // Interlocked.Exchange lets only the first Dispose call, across threads, dispose the
        // items. Null elements are skipped, and an exception stops the remaining items.
        T[]? primArray = Interlocked.Exchange(ref array, null);
        if (primArray != null)
        {
            foreach (T t in primArray)
            {
                if (t != null)
                {
                    t.Dispose();
                }
            }
        }
    }
}
