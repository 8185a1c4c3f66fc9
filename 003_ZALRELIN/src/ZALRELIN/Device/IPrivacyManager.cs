/*
 * Privacy and cleanup operations: browser history, browser and app caches, and memory
 * optimization. Each get, clear and optimization step runs as an IAsyncTask that reports to a
 * SyncCompletedHandler with a user state, and the counts and sizes sit in read-only properties
 * beside them. ClearBrowserAppCache instead runs synchronously for one package and device serial
 * and returns a string.
 */
namespace ZALRELIN.Device
{
    using System.Collections.Generic;
    
    public interface IPrivacyManager
    {
        /// <summary>
        /// Memory figures before and after optimization are ints, unlike the long cache sizes.
        /// </summary>
        int BeforeoptimizationMemory { get; }
        int AfteroptimizationMemory { get; }
        int BrowserHistoryCount { get; }
        /// <summary>
        /// 支持webhistory view.
        /// 提供查询browser app cache Size
        /// </summary>
        long BrowserCacheSize { get; }
        /// <summary>
        /// 支持webhistory view.
        /// 提供查询browser app data Size
        /// </summary>
        long BrowserDataSize { get; }
        /// <summary>
        /// 获取手机预装的可显示并有webcache及webdata占用的app
        /// </summary>
        List<string> BrowserAppNames { get; }

        long AppCacheTotalSize { get; }
        
        IAsyncTask GetBrowserHistorylist(SyncCompletedHandler completed, object userState);

        IAsyncTask ClearBrowserHistorylist(SyncCompletedHandler completed, object userState);

        IAsyncTask ClearAppCache(SyncCompletedHandler completed, object userState);

        IAsyncTask GetPercentageofmemory(SyncCompletedHandler completed, object userState);

        IAsyncTask MemoryOptimization(SyncCompletedHandler completed, object userState);

        IAsyncTask GetBrowserApplist(SyncCompletedHandler completed, object userState);

        IAsyncTask GetAppCacheSize(SyncCompletedHandler completed, object userState);

        /// <summary>
        /// 清除指定浏览器应用的缓存。
        /// </summary>
        /// <returns></returns>
        string ClearBrowserAppCache(string pkg,string deviceSN);




    }
}
