/*
 * Keeps values under string keys and raises ValueChangedEvent with the key, old value and new
 * value whenever Set writes one. Set writes only values that Storage.VerifyType accepts, and Get
 * falls back to a caller-supplied default when the key is missing or holds another type.
 */
using UnityEngine;
using IXBERO.Storage;
using System.Collections.Generic;

namespace MELROREN.Model {

  public abstract class ObservableData : IObservableData {

    public event ValueChangedEventHandler ValueChangedEvent;

    protected void FireValueChangedEvent(string key, object oldValue, object newValue) {
      if (ValueChangedEvent != null) { ValueChangedEvent(key, oldValue, newValue); }
    }

    Dictionary<string, object> _data;

    public ObservableData() : this(new Dictionary<string, object>()) {
    }

    public ObservableData(Dictionary<string, object> data) {
      // The dictionary is kept by reference, so changes made to it directly bypass the event.
      _data = data;
    }

    public void Set<TField>(string field, TField value) {
      if (IXBERO.Storage.Storage.VerifyType(value)) {
				object oldValue;
        if(_data.ContainsKey(field)) {
					oldValue = _data[field];
        } else {
					// A first write reports default(TField) as the old value, e.g. 0 for int or
					// null for a string.
					oldValue = default(TField);
        }
        _data[field] = value;
				// The event fires even when the new value equals the old one.
				FireValueChangedEvent(field, oldValue, value);
      } else {
        Debug.LogError("Invalid type for storage " + typeof(TField));
      }
    }

    public TField Get<TField>(string field, TField defaultValue) {
      if (_data.ContainsKey(field)) {
        var value = _data[field];
        // A stored null fails this check, so Get logs an error and returns the default even when
        // TField is a reference type.
        if (value is TField) {
          return (TField)value;
        } else {
          if (value != null) {
            Debug.LogError(string.Format("Trying to get value at key: \"{0}\" as type {1} but found type {2}", field, typeof(TField).ToString(), value.GetType().ToString()));
          }
          else {
            Debug.LogError(string.Format("Trying to get value at key: \"{0}\" as type {1} but found null", field, typeof(TField).ToString()));
          }
          return defaultValue;
        }
      } else {
        return defaultValue;
      }
    }
  }
}
