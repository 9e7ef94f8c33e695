/*
 * Holds a static registry of named debug values: each WatchFloat, WatchInt or WatchBool adds
 * itself to the dictionary in its constructor, and its value is read back as a boxed object
 * through GetValue. Log only forwards to Unity's Debug.Log.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the watched values by name and writes its log through Debug.Log. TouchManager opens and
/// closes it with a third finger.
/// </summary>
public static class DebugConsole {
  public static bool IsOpen = false;
  private static Dictionary<string, WatchVar> watchVars = new Dictionary<string, WatchVar>();

  public static void RegisterWatchVar(string name, WatchVar watchVar) {
    // Indexer assignment, so a second watch under the same name replaces the first instead of
    // throwing.
    watchVars[name] = watchVar;
  }

  public static void Log(string message) {
    Debug.Log(message);
  }
}

public abstract class WatchVar {
  private string _name = "Default WatchVar";
  public WatchVar(string name) {
    _name = name;
    DebugConsole.RegisterWatchVar(_name, this);
  }

  public abstract object GetValue();

  /// <summary>
  /// Renaming changes only _name; the registry keeps the watch under the name it was built with.
  /// </summary>
  public string Name {
    get { return _name; }
    set { _name = value; }
  }

}

public class WatchFloat: WatchVar {
  private float _value;
  public WatchFloat(string name) : base(name) {
  }

  public float Value{
    get { return _value; }
    set { _value = value; }
  }

  public override object GetValue() {
    return _value;
  }
}

public class WatchInt: WatchVar {
  private int _value;
  public WatchInt(string name) : base(name) {
  }

  public int Value {
    get { return _value; }
    set { _value = value; }
  }

  public override object GetValue() {
    return _value;
  }
}

public class WatchBool: WatchVar {
  private bool _value;
  public WatchBool(string name) : base(name) {
  }

  public bool Value {
    get { return _value; }
    set { _value = value; }
  }

  public override object GetValue() {
    return _value;
  }
}
