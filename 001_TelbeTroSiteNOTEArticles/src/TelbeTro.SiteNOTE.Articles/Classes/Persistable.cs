/*
 * Keeps one value of type T in an XML file. The first read of Value deserializes the file, or
 * creates a new T when the file is absent; Save writes the current value back, and Delete removes
 * the file. File access is guarded by a ReaderWriterLock held per instance. Each load registers a
 * cache entry keyed by the file path, with a dependency on that file and a sliding expiration.
 * Subclasses supply the path through the protected constructors.
 */
using System;
using System.Web;
using System.Web.Caching;
using System.IO;

using System.Xml.Serialization;
using System.Threading;
using System.Diagnostics;

namespace TelbeTro.SiteNote.Articles.Classes
{
    public class Persistable<T> where T : new()
    {
        /// <summary>
        /// Used by the single-argument constructor as the sliding window of the cache entry.
        /// </summary>
        public static readonly TimeSpan DefaultSlidingExpiration = TimeSpan.FromMinutes(30);
        private string _fileName;
        private XmlSerializer _serializer;
        private TimeSpan _slidingExpiration;

        [ThreadStatic]
        T _value;
        private ReaderWriterLock _lock = new ReaderWriterLock();
        /// <summary>
        /// True before the first load and after a successful Delete, which makes the next read of
        /// Value load again.
        /// </summary>
        protected bool IsEmpty { get { return object.Equals(_value, null); } }

        public virtual T Value
        {
            get
            {
                // Lazy load: the file is read only when no value is held. A value assigned through
                // the setter is returned as it is and is not written until Save.
                if (IsEmpty) Load();
                return _value;
            }
            set { _value = value; }
        }

        protected Persistable(string fileName, TimeSpan cacheSlidingExpiration)
        {
            _fileName = fileName;
            _serializer = new XmlSerializer(typeof(T));
            _slidingExpiration = cacheSlidingExpiration;
        }

        protected Persistable(string fileName)
            : this(fileName, DefaultSlidingExpiration)
        {
        }

        public virtual bool Delete()
        {
            bool success = true;
            // -1 waits with no timeout, as do the other lock calls here.
            _lock.AcquireWriterLock(-1);
            try
            {
                // A missing file counts as success. A failed File.Delete returns false and keeps
                // the in-memory value, while a successful one clears it.
                if (File.Exists(_fileName))
                {
                    try
                    {
                        File.Delete(_fileName);
                        _value = default(T);
                    }
                    catch
                    {
                        success = false;
                    }
                }
            }
            finally
            {
                _lock.ReleaseWriterLock();
            }

            return success;
        }

        private T Load()
        {
            _lock.AcquireReaderLock(-1);
            try
            {
                DateTime current = DateTime.Now;
                Trace.WriteLine(current.ToString() + " - Load Persistable");
                Trace.Flush();
                try
                {
                    if (File.Exists(_fileName))
                    {
                        // FileShare.ReadWrite leaves the file open to other readers and writers
                        // while it is being deserialized.
                        using (FileStream stream = File.Open(_fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            _value = (T)_serializer.Deserialize(stream);
                        }
                    }
                    else
                    {
                        // With no file, a reference-type T gets a new instance, so Value does not
                        // hand back null for a file that was never saved.
                        _value = default(T) == null ? new T() : default(T);
                    }
                    // The cache entry depends on the file, so changing or removing the file drops
                    // the entry and calls OnFileChanged. The sliding window also drops it when it
                    // goes unused.
                    AddFileNotifier();
                }
                catch (Exception e)
                {
                    Trace.WriteLine(DateTime.Now.ToString() + " - Load (Persistable) - " + e.Message);
                    Trace.Flush();
                    // Errors are traced with a timestamp and rethrown, so a file that fails to
                    // deserialize surfaces to whoever read Value.
                    throw;
                }
            }
            finally
            {
                _lock.ReleaseReaderLock();
            }
            return _value;
        }

        public void Save()
        {
            // Nothing is written while no value is held, so a Save before any read or set leaves
            // the file as it was.
            if (!IsEmpty)
            {
                _lock.AcquireWriterLock(-1);
                try
                {
                    try
                    {
                        string directoryName = Path.GetDirectoryName(_fileName);
                        // The directory is created on demand, so the first Save into a new folder
                        // succeeds.
                        if (!Directory.Exists(directoryName))
                        {
                            Directory.CreateDirectory(directoryName);
                        }
                        T objectToSerialize = _value;
                        // File.Create overwrites any existing file, so the XML holds only the
                        // current value.
                        using (FileStream stream = File.Create(_fileName))
                        {
                            _serializer.Serialize(stream, objectToSerialize);
                        }
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(DateTime.Now.ToString() + " - Save (Persistable) - " + e.Message);
                        Trace.Flush();
                        throw;
                    }
                }
                finally
                {
                    _lock.ReleaseWriterLock();
                }
            }
        }

        private void AddFileNotifier()
        {
            // Insert replaces an earlier entry with the same key, so repeated loads keep a single
            // entry for each file path.
            HttpRuntime.Cache.Insert(_fileName, new object(), new CacheDependency(_fileName), System.Web.Caching.Cache.NoAbsoluteExpiration, _slidingExpiration, CacheItemPriority.Normal, OnFileChanged);
        }

        private void OnFileChanged(string key, object value, CacheItemRemovedReason reason)
        {
        }

    }
}
