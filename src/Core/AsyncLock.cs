/*
 * Provides a lock usable with await: LockAsync waits on a one-slot semaphore and yields an
 * IDisposable whose Dispose releases it, so a using block scopes the lock.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrideLor.Mobile.Core
{
    public sealed class AsyncLock
    {
        private readonly Task<IDisposable> _releaser;
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public AsyncLock()
        {
            // A single releaser is shared by all acquisitions, so locking allocates no new
            // releaser.
            _releaser = Task.FromResult((IDisposable)new Releaser(this));
        }

        public Task<IDisposable> LockAsync()
        {
            Task wait = _semaphore.WaitAsync();
            // A free slot completes the wait at once and returns the cached task; otherwise a
            // continuation hands out that releaser when the wait ends.
            return wait.IsCompleted
                       ? _releaser
                       : wait.ContinueWith((_, state) => (IDisposable)state,
                                           _releaser.Result, CancellationToken.None,
                                           TaskContinuationOptions.ExecuteSynchronously,
                                           TaskScheduler.Default);
        }

        private sealed class Releaser : IDisposable
        {
            private readonly AsyncLock _toRelease;

            internal Releaser(AsyncLock toRelease)
            {
                _toRelease = toRelease;
            }

            public void Dispose()
            {
                _toRelease._semaphore.Release();
            }
        }
    }
}
