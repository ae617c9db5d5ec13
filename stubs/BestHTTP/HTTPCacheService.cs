// Stand-in for BestHTTP's HTTPCacheService: the stand-in keeps no HTTP cache, so clearing it has nothing to do.
namespace BestHTTP.Caching
{
    public static class HTTPCacheService
    {
        public static void BeginClear() { }
    }
}
