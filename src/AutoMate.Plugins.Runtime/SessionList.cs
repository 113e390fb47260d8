using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace AutoMate.Plugins.Runtime
{
  /// <summary>
  /// Represents a thread safe session list for multiple
  /// sessions that may share access to the same session
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class SessionList : IEnumerable<KeyValuePair<string, IDisposable>>
  {
    /// <summary>
    /// Keys are session names. Values may be null, and Remove and Clear skip disposing those.
    /// </summary>
    private Dictionary<string, IDisposable> mSessions;

    /// <summary>
    /// Initializes a new instance of the SessionList class by
    /// building a dictionary of sessions
    /// </summary>
    public SessionList()
    {
      mSessions = new Dictionary<string, IDisposable>();
    }

    /// <summary>
    /// Checks the SessionList to see if the specified session exists
    /// </summary>
    /// <param name="key">The name of the session to check for</param>
    /// <returns>True or false indicating whether the session exists</returns>
    public bool Contains(string key)
    {
      return mSessions.ContainsKey(key);
    }

    /// <summary>
    /// Adds the specified session to the SessionList
    /// </summary>
    /// <param name="key">The name of the session to add</param>
    /// <param name="value">The session to add</param>
    public void Add(string key, IDisposable value)
    {
      lock (this)
      {
        // A name already in use throws SessionInUseException instead of replacing the existing
        // session.
        if (mSessions.ContainsKey(key))
          throw new SessionInUseException(key);

        mSessions.Add(key, value);
      }
    }

    /// <summary>
    /// Removes the specified session from the Session
    /// </summary>
    /// <param name="key">The name of the session to remove</param>
    public void Remove(string key)
    {
      lock (this)
      {
        if (!mSessions.ContainsKey(key))
          throw new SessionNotFoundException(key);

        IDisposable session = mSessions[key];
        if (session != null)
        {
          Debug.WriteLine("Disposing session " + key);
          // A Dispose error is written to debug output and swallowed, so the entry is still
          // removed.
          try
          {
            session.Dispose();
          }
          catch (Exception ex)
          {
            Debug.WriteLine("Dispose() error: " + ex.Message);
          }
        }

        mSessions.Remove(key);
      }
    }

    /// <summary>
    /// Clears the SessionList
    /// </summary>
    public void Clear()
    {
      lock (this)
      {
        // Every session is disposed before the dictionary is emptied. One failing Dispose does not
        // stop the rest.
        foreach (KeyValuePair<string, IDisposable> pair in mSessions)
        {
          string key = pair.Key;
          IDisposable session = pair.Value;

          if (session != null)
          {
            Debug.WriteLine("Disposing session " + key);
            try
            {
              session.Dispose();
            }
            catch (Exception ex)
            {
              Debug.WriteLine("Dispose() error: " + ex.Message);
            }
          }
        }

        mSessions.Clear();
      }
    }

    public IDisposable this[string key]
    {
      get
      {
        // A missing name throws SessionNotFoundException rather than KeyNotFoundException. A
        // stored null value is returned as null.
        if (!mSessions.ContainsKey(key))
          throw new SessionNotFoundException(key);

        return mSessions[key];
      }
    }

    #region IEnumerable<KeyValuePair<string,IDisposable>> Members

    public IEnumerator<KeyValuePair<string, IDisposable>> GetEnumerator()
    {
      // Returns the dictionary's own enumerator, so changing the list during enumeration makes it
      // throw InvalidOperationException.
      return mSessions.GetEnumerator();
    }

    #endregion

    #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator()
    {
      return mSessions.GetEnumerator();
    }

    #endregion
  }
}
