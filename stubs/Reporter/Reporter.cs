// Stand-in for the in-game log viewer "Reporter" (a MonoBehaviour drawn by src/ReporterGUI.cs).
// While enabled it collects every message logged through Debug (Application.logMessageReceived);
// each OnGUIDraw call prints the messages not shown yet to the console, one line each
// ("[Reporter] Log: text"; errors, exceptions and asserts add their stack trace when there is one),
// then forgets them.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Reporter : MonoBehaviour
{
    private struct Entry
    {
        public string Condition;
        public string StackTrace;
        public LogType Type;
    }

    private readonly object _lock = new object();
    private readonly List<Entry> _pending = new List<Entry>();
    private bool _subscribed;

    private void OnEnable()
    {
        if (!_subscribed)
        {
            Application.logMessageReceived += OnLogMessage;
            _subscribed = true;
        }
    }

    private void OnDisable()
    {
        Unsubscribe();
    }

    private void OnDestroy()
    {
        Unsubscribe();
    }

    private void Unsubscribe()
    {
        if (_subscribed)
        {
            Application.logMessageReceived -= OnLogMessage;
            _subscribed = false;
        }
    }

    private void OnLogMessage(string condition, string stackTrace, LogType type)
    {
        Entry entry = new Entry();
        entry.Condition = condition;
        entry.StackTrace = stackTrace;
        entry.Type = type;
        lock (_lock)
        {
            _pending.Add(entry);
        }
    }

    /// <summary>Prints the messages collected since the last call.</summary>
    public void OnGUIDraw()
    {
        Entry[] entries;
        lock (_lock)
        {
            if (_pending.Count == 0)
            {
                return;
            }
            entries = _pending.ToArray();
            _pending.Clear();
        }
        foreach (Entry entry in entries)
        {
            Console.WriteLine("[Reporter] " + entry.Type + ": " + entry.Condition);
            bool wantsTrace = entry.Type == LogType.Error || entry.Type == LogType.Exception || entry.Type == LogType.Assert;
            if (wantsTrace && !string.IsNullOrEmpty(entry.StackTrace))
            {
                Console.WriteLine(entry.StackTrace.TrimEnd());
            }
        }
    }
}
