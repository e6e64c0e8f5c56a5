/*
 * Keeps a bounded list of values, each stamped with the time it was added or last touched. The
 * list is saved and loaded as XML at a path that defaults to Misc.GetUserPath("hist.xml"). Adding
 * a value already present only refreshes its date; at capacity, the oldest item by date is
 * evicted. Changes raise OnHistoryChanged, which each HistoryWalker subscribes to; the walker then
 * sorts the shared list newest-first and steps from newest to oldest. History and HistoryWalker
 * fix T to string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace CyvaRia
{
  public class History : History<string>
  {
    #region Constructors

    public History() {}
    public History(int mSize) : base(mSize) {}
    public History(string fpath, int mSize) : base(fpath, mSize) {}

    #endregion

    #region Methods

    public new static History Load() =>
      Load(defaultPath);

    public new static History Load(string fpath)
    {
      // Deserializes as History so the root matches what Save writes for this type. A missing or
      // unreadable file gives a new empty history.
      History h = (History) LoadObj(fpath, typeof (History)) ??
                  new History(fpath, DefaultMaxSize);

      h.path = fpath;
      return h;
    }

    #endregion
  }

  [Serializable]
  public class History<T> where T : IEquatable<T>
  {
    public static int DefaultMaxSize = 50;

    #region Attributes

    /// <summary>
    /// Unordered store. MaxSize, GetValues and HistoryWalker.Reset sort it newest-first in place,
    /// so eviction finds the oldest item by date, not by position.
    /// </summary>
    readonly List<HistoryItem> items;
    int maxSize;

    protected string path;

    #endregion
    #region Delegates

    public event HistoryChanged OnHistoryChanged;

    #endregion

    #region Properties

    public List<HistoryItem> Items => items;

    /// <summary>
    /// Shrinking below Count sorts newest-first and cuts from the end, keeping the newest maxSize
    /// items. Five items with MaxSize 3 lose the two oldest and raise OnHistoryChanged. Growing
    /// raises no event.
    /// </summary>
    public int MaxSize {
      get => maxSize;

      set {
        maxSize = value;

        // we must strip off elements older than the newest maxsize ones
        if (items.Count > maxSize) {
          // sorting the items ... by dates
          items.Sort(new HistoryComparer());

          // remove the oldest elements
          while (items.Count > maxSize) {
            items.RemoveAt(items.Count - 1);
          }

          OnHistoryChanged?.Invoke();
        }
      }
    }

    public int Size => items.Count;

    public string Path => path;
    #endregion

    #region Constructors

    public History()                          : this(defaultPath, DefaultMaxSize) {}
    public History(int mSize)                 : this(defaultPath, mSize) {}
    public History(string fpath, int mSize)
    {
      maxSize = mSize;
      items   = new List<HistoryItem>(mSize);
      path    = fpath;
    }

    #endregion

    #region Methods

    public static History<T> Load() =>
      Load(defaultPath);

    public static History<T> Load(string fpath)
    {
      History<T> h = (History<T>) LoadObj(fpath, typeof (History<T>)) ??
                     new History<T>(fpath, DefaultMaxSize);

      // The path field is not public, so XmlSerializer neither writes nor restores it. Setting it
      // here makes Save write back to the loaded file.
      h.path = fpath;
      return h;
    }

    /// <summary>
    /// Returns null for a missing file or any error logged by Alerts.Debug, so Load falls back to a
    /// new history.
    /// </summary>
    protected static object LoadObj(string fpath, Type t)
    {
      object o = null;

      try {
        if (!File.Exists(fpath)) {
          return null;
        }

        XmlSerializer xs = new XmlSerializer(t);
        using FileStream fs = new FileStream(fpath, FileMode.Open);
        
        o = xs.Deserialize(fs);
      } catch (Exception xcp) {
        Alerts.Debug(xcp);
      }

      return o;
    }

    protected static readonly string defaultPath = Misc.GetUserPath("hist.xml");

    public bool Save() =>
      Save(path);

    /// <summary>
    /// Creates the parent directory when needed. A path with no parent, such as a root, throws
    /// CyvaRiaException, which is caught here. Serializing GetType() keeps the derived History
    /// root. Any failure is logged and returns false.
    /// </summary>
    public bool Save(string fpath)
    {
      try {
        var parentDir = Directory.GetParent(fpath);

        if (parentDir == null) {
          throw new CyvaRiaException($"Invalid path: {fpath}");
        }
        
        if (!parentDir.Exists) {
          Directory.CreateDirectory(parentDir.FullName);
        }

        XmlSerializer  ser = new XmlSerializer(GetType());
        using TextWriter  tw  = new StreamWriter(fpath);
        
        ser.Serialize(tw, this);
      } catch (Exception xcp) {
        Alerts.Debug(xcp);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Sorts the shared list newest-first in place before copying, so index 0 of the result is the
    /// newest value.
    /// </summary>
    public List<T> GetValues()
    {
      List<T> c = new List<T>(items.Count);
      items.Sort(new HistoryComparer());
      c.AddRange(items.Select(hi => hi.val));
      return c;
    }

    // Find element in history list
    HistoryItem? Find(T o)
    {
      foreach (HistoryItem hi in items) {
        if (hi.val.Equals(o)) {
          return hi;
        }
      }

      return null;
    }

    private HistoryItem? NewestItem()
    {
      if (items.Count == 0) {
        return null;     // no elements in history
      }

      HistoryItem it = items[0];

      for (int i = 1; i < items.Count; i++)
        if (items[i] > it) {
          it = items[i];
        }

      return it;
    }

    private HistoryItem? OldestItem()
    {
      if (items.Count == 0) {
        return null;     // no elements in history
      }

      HistoryItem it = items[0];

      for (int i = 1; i < items.Count; i++)
        if (items[i] < it) {
          it = items[i];
        }

      return it;
    }

    // Used internally (doesn't call the delegate nor saves the list)
    private void AddOne(T o)
    {
      // When the value is present, Touch refreshes its date, raises OnHistoryChanged and nothing
      // is added, so values in items stay unique.
      if (Touch(o)) {
        return;
      }

      // At capacity the oldest item goes first: with MaxSize 3 and a, b, c added in that order,
      // adding d removes a. Remove matches by value, which is unique, so it takes exactly that
      // item.
      if (items.Count == maxSize) {
        HistoryItem? oi = OldestItem();

        if (oi != null) {
          items.Remove(oi.Value);
        }
      }

      items.Add(new HistoryItem(o));
    }

    public void Add(T o)
    {
      AddOne(o);

      OnHistoryChanged?.Invoke();
    }

    public void AddRange(IEnumerable<T> col)
    {
      foreach (T t in col) {
        AddOne(t);
      }

      OnHistoryChanged?.Invoke();
    }

    public void Remove(T o)
    {
      HistoryItem? hiToRemove = Find(o);

      if (hiToRemove != null) {
        items.Remove(hiToRemove.Value);

        OnHistoryChanged?.Invoke();
      }
    }

    public void Clear()
    {
      items.Clear();

      OnHistoryChanged?.Invoke();
    }

    // Change access time of a history element
    public bool Touch(T o)
    {
      // HistoryItem is a struct, so hi is a copy; writing it back to items[i] is what keeps the
      // new date.
      for (int i = 0; i < items.Count; i++) {
        HistoryItem hi = items[i];

        if (hi.val.Equals(o)) {
          hi.Touch();
          items[i] = hi;
          OnHistoryChanged?.Invoke();
          return true;
        }
      }

      return false;
    }

    public bool Contains(T o) => Find(o) != null;

    public T Oldest() => OldestItem().GetValueOrDefault().val;

    public T Newest() => NewestItem().GetValueOrDefault().val;

    /// <summary>
    /// History is not IEnumerable, but foreach uses this public method. foreach also disposes the
    /// walker, which unsubscribes it from OnHistoryChanged.
    /// </summary>
    public IEnumerator<T> GetEnumerator() =>
      new HistoryWalker<T>(this);

    #endregion

    /// <summary>
    /// HistoryItem
    /// </summary>
    public struct HistoryItem : IEquatable<HistoryItem>
    {
      #region Attributes

      public T        val;
      public DateTime date;

      #endregion

      #region Constructors

      public HistoryItem(T v)
      {
        val  = v;
        date = DateTime.Now;
      }

      public void Touch()
      {
        date = DateTime.Now;
      }

      #endregion
      #region Methods

      /// <summary>
      /// Equality and the hash use only val, so two items with the same value but different dates
      /// are equal.
      /// </summary>
      public bool Equals(HistoryItem hi) =>
        val.Equals(hi.val);

      public override int GetHashCode()
      {
        return val.GetHashCode();
      }

      public static bool operator ==(HistoryItem h1, HistoryItem h2) =>
        h1.Equals(h2);

      public static bool operator !=(HistoryItem h1, HistoryItem h2) =>
        !(h1 == h2);

      /// <summary>
      /// Returns 1 when this item is older, 0 for the same date and -1 when newer. As a comparer
      /// this puts older items after newer ones: 10:00 against 11:00 gives 1, so 10:00 sorts later.
      /// </summary>
      public int IsThisOlder(HistoryItem h)
      {
        if (date < h.date) {
          return 1;
        }

        return date == h.date ? 0 : -1;
      }

      public static bool operator <(HistoryItem h1, HistoryItem h2) =>
        h1.IsThisOlder(h2) == 1;

      public static bool operator >(HistoryItem h1, HistoryItem h2) =>
        h1.IsThisOlder(h2) == -1;

      #endregion
    }

    /// <summary>
    /// HistoryComparer class. Used for sorting history items from the newest to the oldest.
    /// </summary>
    public class HistoryComparer : IComparer<HistoryItem>
    {
      int IComparer<HistoryItem>.Compare(HistoryItem x, HistoryItem y) =>
        x.IsThisOlder(y);
    }
  }

  public class HistoryWalker : HistoryWalker<String>
  {
    #region Constructors

    public HistoryWalker(History h) : base(h) {}

    #endregion
  }

  public class HistoryWalker<T> : IEnumerator<T> where T : IEquatable<T>
  {
    #region Attributes

    readonly History<T> history;
    /// <summary>
    /// Position in history.Items after the newest-first sort. -1 means before the newest, and any
    /// history change puts it back there.
    /// </summary>
    int index;

    #endregion
    #region Constructors

    public HistoryWalker(History<T> h)
    {
      history = h;
      Reset();

      h.OnHistoryChanged += Reset;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Current element. Warning: if it's invalid (not positioned using Move methods),
    /// it raises an exception.
    /// </summary>
    public T Current {
      get {
        if (index < 0 || index >= history.Items.Count) {
          throw new InvalidOperationException(@"A successfull Move command must be performed before");
        }

        return history.Items[index].val;
      }
    }

    public bool CurrentIsTheOldest => index >= history.Items.Count - 1;

    public bool CurrentIsTheNewest => index <= 0;

    object System.Collections.IEnumerator.Current => Current;

    #endregion

    #region Methods

    /// <summary>
    /// Required for the history changed event
    /// </summary>
    public void Reset()
    {
      history.Items.Sort(new History<T>.HistoryComparer());
      index = -1;
    }

    public void Dispose()
    {
      if (history != null) {
        history.OnHistoryChanged -= Reset;
      }
    }

    public bool MoveNext() => MoveToOlder();

    public bool MoveToOlder()
    {
      if (index >= history.Items.Count - 1) {
        return false;
      }

      index++;
      return true;
    }

    /// <summary>
    /// Stops at the newest item and never returns to -1.
    /// </summary>
    public bool MoveToNewer()
    {
      if (index <= 0) {
        return false;
      }

      index--;
      return true;
    }

    #endregion
  }
}
