/*
 * Exposes one shared logger, resolved from the dependency resolver on first access and then
 * cached.
 */
using BrideLor.Mobile.Core.DI;

namespace BrideLor.Mobile.Core.SystemServices
{
    public static class Logger
    {
        private static readonly object LockObj = new object();
        private static volatile ILogger _logger;

        public static ILogger Instance
        {
            get
            {
                // The outer test skips locking once set; the inner one stops two threads both
                // resolving; volatile makes the stored reference visible across threads.
                if (_logger == null)
                {
                    lock (LockObj)
                    {
                        if (_logger == null)
                        {
                            _logger = DependencyResolver.Resolve<ILogger>();
                        }
                    }
                }
                return _logger;
            }
        }
    }
}
