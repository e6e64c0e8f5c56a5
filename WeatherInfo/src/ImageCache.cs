/*
 * Downloads images by URL into a folder and returns local file paths, reusing earlier downloads. A
 * list of ImageInfo entries maps each URL to its file name and download time. When a positive
 * validity period is given, the list is written to an index file after each successful download
 * and read back by the constructor, so the cache lasts across restarts. GetAsync is serialized by
 * a static named semaphore, so only one lookup or download runs at a time across all instances and
 * any process that opens the same name. When a download fails, it can fall back to an expired copy
 * or to DefaultImagePath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using CyvaRia;

namespace WeatherInfo
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class ImageCache
    {
        private const string cacheSaveFile = "CacheContent.dat";
        private static readonly Semaphore semaphore = new Semaphore(1, 1, "WeatherInfo_ImageInfo_Semaphore");
        private readonly string cacheFolder;

        private readonly TimeSpan? cacheValidityPeriod;
        /// <summary>
        /// A null, zero or negative validity gives a single-session cache: nothing is loaded or
        /// saved, and a cached file is reused for as long as it exists.
        /// </summary>
        public bool MultiSessionCache => cacheValidityPeriod != null && cacheValidityPeriod.Value > TimeSpan.Zero;

        private readonly List<ImageInfo> images = new List<ImageInfo>();

        public string DefaultImagePath { get; set; }
        /// <summary>
        /// When true, an expired entry stays listed until a new download succeeds, so a failed
        /// download can still return the old file.
        /// </summary>
        public bool KeepExpiredOnError { get; set; } = true;

        public ImageCache(string folder, TimeSpan? cacheValidity = null)
        {
            if (string.IsNullOrEmpty(folder))
                throw new ArgumentException("Cache folder can not be empty");
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            cacheFolder = folder;

            cacheValidityPeriod = cacheValidity;
            if (!MultiSessionCache)
                return;

            // Loaded entries are kept only if they parse, their file still exists and they are
            // younger than the validity period. A read error is only logged and keeps the entries
            // read up to that point.
            var saveFile = Path.Combine(cacheFolder, cacheSaveFile);
            if (!File.Exists(saveFile)) return;
            try
            {
                using (var sr = new StreamReader(saveFile))
                    while (!sr.EndOfStream)
                    {
                        var line = sr.ReadLine();
                        if (ImageInfo.TryParse(line, out var ii))
                            if (File.Exists(Path.Combine(cacheFolder, ii.Filename)))
                                if (DateTime.Now - ii.DownloadedDate < cacheValidityPeriod.Value)
                                    images.Add(ii);
                    }
            }
            catch (Exception ex)
            {
                Alerts.Debug(ex);
            }
        }

        public async Task<string> GetAsync(string url)
        {
            if (string.IsNullOrEmpty(url))
                return DefaultImagePath;

            // WaitOne runs on a pool thread and is awaited, so a second call on the UI thread cannot
            // block the thread that the first call needs to finish. Release sits in finally so a
            // failed download cannot leave the semaphore held.
            await Task.Run(() => semaphore.WaitOne());
            try
            {
                var ii = new ImageInfo(url);
                // ii.DownloadedDate holds the current time, so the difference below is the age of
                // the cached entry.
                var exIi = images.SingleOrDefault(x => x.Url == ii.Url);
                if (exIi != null)
                {
                    var exPath = Path.Combine(cacheFolder, exIi.Filename);
                    if (File.Exists(exPath))
                    {
                        // Example: with a one-hour period, an entry downloaded 50 minutes ago is
                        // returned. One from two hours ago goes on to a new download.
                        if (!MultiSessionCache || (ii.DownloadedDate - exIi.DownloadedDate) <= cacheValidityPeriod.Value)
                            return exPath;
                        if (!KeepExpiredOnError)
                            images.Remove(exIi);
                    }
                    else
                    {
                        // A listed entry whose file is gone is dropped, and it is not used as a
                        // fallback.
                        images.Remove(exIi);
                        exIi = null;
                    }
                }

                // ReSharper disable once AssignNullToNotNullAttribute
                var path = Path.Combine(cacheFolder, ii.Filename);
                try
                {
                    using (var client = new WebClient())
                    {
                        try
                        {
                            // A WebException gets one retry after 300 ms. Any other failure, or a
                            // failed retry, goes to the outer catch.
                            await client.DownloadFileTaskAsync(ii.Url, path);
                        }
                        catch (WebException ex)
                        {
                            Alerts.Log($"{ex}{Environment.NewLine}retry...");
                            await Task.Delay(300);
                            await client.DownloadFileTaskAsync(ii.Url, path);
                        }
                    }

                    // The new entry takes the time the download finished, not the time ii was
                    // created.
                    ii.DownloadedDate = DateTime.Now;
                    images.Add(ii);
                }
                catch (Exception ex)
                {
                    Alerts.Log(ex);
                    // Fallback order: the expired file if it was kept, then DefaultImagePath;
                    // otherwise the exception is rethrown to the caller.
                    if (exIi != null && KeepExpiredOnError)
                        return Path.Combine(cacheFolder, exIi.Filename);
                    if (string.IsNullOrEmpty(DefaultImagePath))
                        throw;
                    return DefaultImagePath;
                }

                // The kept expired entry is dropped only now. With host-and-path names the new
                // file has the same name, so the download has already overwritten the old file.
                if (exIi != null && KeepExpiredOnError)
                    images.Remove(exIi);
                if (MultiSessionCache)
                    try
                    {
                        // The whole index is rewritten from the list each time, one ToString line
                        // per entry. A write error is only logged, and the path is still returned.
                        using (var sw = new StreamWriter(Path.Combine(cacheFolder, cacheSaveFile), false))
                            foreach (var item in images)
                                sw.WriteLine(item.ToString());
                    }
                    catch (Exception ex)
                    {
                        Alerts.Debug(ex);
                    }

                return path;
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// Holds a URL, the file name it is stored under and its download time, and converts to and
        /// from one tab-separated index line.
        /// </summary>
        private class ImageInfo
        {
            public Uri Url { get; private set; }
            public string Filename { get; private set; }
            public DateTime DownloadedDate { get; set; }

            private ImageInfo()
            {
            } // for TryParse

            // ReSharper disable once UnusedMember.Global
            public ImageInfo(string url)
            {
                if (string.IsNullOrEmpty(url) || !Uri.IsWellFormedUriString(url, UriKind.Absolute))
                    throw new ArgumentException($"Url {url} must be valid");
                Url = new Uri(url);
                Filename = null;
                // The host and path, lowercased and with '_' for '/', become the filename when it
                // is valid, so files of one name in other folders stay apart. Otherwise a name is
                // built from ticks and a random number, which has no extension and differs on
                // every call.
                if (Url.Segments.Length >= 1)
                {
                    // Example: host "h" and path "/a/B.png" give "h_a_b.png".
                    var name = (Url.Host + Url.AbsolutePath).Replace('/', '_').ToLowerInvariant();
                    if (name.IsValidFilename())
                        Filename = name;
                }

                if (string.IsNullOrEmpty(Filename))
                {
                    var r = new Random();
                    Filename = $"{DateTime.Now.Ticks}_{r.Next(1000, 9999)}";
                }

                DownloadedDate = DateTime.Now;
            }

            public override string ToString()
            {
                // The date uses the sortable "s" format, which DateTime.Parse in TryParse reads
                // back.
                return $"Url: {Url.AbsoluteUri}\tFilename: {Filename}\tDownloadedDate: {DownloadedDate:s}";
            }

            public static bool TryParse(string s, out ImageInfo ii)
            {
                // ii is set to a blank instance even when false is returned, so callers must check
                // the result before using it.
                ii = new ImageInfo();
                if (string.IsNullOrEmpty(s))
                    return false;

                var reg = new Regex("^Url:\\s+(.+)\\tFilename:\\s+(.+)\\tDownloadedDate:\\s+(.+)$");
                var m = reg.Match(s);
                if (!m.Success)
                    return false;
                try
                {
                    ii.Url = new Uri(m.Groups[1].Value);
                    ii.Filename = m.Groups[2].Value;
                    ii.DownloadedDate = DateTime.Parse(m.Groups[3].Value);
                }
                catch (Exception ex)
                {
                    Alerts.Debug($"Can not parse {s} into an ImageInfo: {ex.GetFullMessage()}");
                    return false;
                }

                return true;
            }
        }
    }
}
