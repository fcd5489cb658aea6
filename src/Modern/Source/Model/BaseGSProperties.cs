/*
 * Base class for server-driven property sets. A subclass supplies a short code and consumes the
 * returned data, while this class fetches it, caches a validity window and persists that window.
 * Fetch does nothing if a request is in flight or the cache is still valid; otherwise it waits for
 * authentication and sends a request. Unsuccessful results and missing authentication hand the
 * instance to the shared properties controller through RetryMe. A response with a "Property"
 * object goes to OnReceivedData, and if accepted, stays valid for TimeToLiveSeconds from the
 * moment it was received. The controller and authenticator are looked up lazily from
 * RootController on first use.
 */
using System.Collections.Generic;
using System;
using MELROREN.Controller;
using MELROREN.Properties;
using GameSparks;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using TimeSpan = System.TimeSpan;
using Debug = UnityEngine.Debug;

using StorageField = global::StorageHelpers.DictionaryField;
using StorageDict = System.Collections.Generic.Dictionary<string, object>;

namespace MELROREN.GameSparks
{
  public abstract class BaseGSProperties : GameSparksControllerBase
  {
    const string ValidTillKey = "ValidTill";
    const string TimeToLiveKey = "TimeToLive";
    const string PropertyJsonKey = "Property";
    const string TTLInSecondsJsonKey = "TimeToLiveSeconds";

    GameSparksAuthenticator _auth;
    GameSparksPropertiesController _controller;

    /// <summary>
    /// _validTill is a UTC instant and _ttl is the length of the window ending there. Both are
    /// persisted as ticks.
    /// </summary>
    DateTime _validTill;
    TimeSpan _ttl;

    protected abstract string ShortCode { get; }

    protected BaseGSProperties()
    {
    }

    public bool IsFetching { get; private set; }
    protected GameSparksPropertiesController Controller
    {
      get
      {
        if (_controller == null)
        {
          _controller = RootController.Instance.GameSparksControllerForever.PropertiesController;
        }

        return _controller;
      }
    }
    protected GameSparksAuthenticator Authenticater
    {
      get
      {
        if (_auth == null)
        {
          _auth = RootController.Instance.GameSparksControllerForever.Authenticator;
        }

        return _auth;
      }
    }

    protected virtual bool HasData { get { return true; } }

    public void Deserialize(StorageDict storage)
    {
      // Missing keys read as 0, giving DateTime.MinValue and a zero TTL, so the first Fetch always
      // sends.
      _validTill = new DateTime(StorageField.Get<long>(storage, 0, ValidTillKey), DateTimeKind.Utc);
      _ttl = new TimeSpan(StorageField.Get<long>(storage, 0, TimeToLiveKey));
    }

    public StorageDict Serialize()
    {
      var serialized = new StorageDict();

      StorageField.Set(serialized, ValidTillKey, _validTill.Ticks);
      StorageField.Set(serialized, TimeToLiveKey, _ttl.Ticks);

      return serialized;
    }

    public void Fetch()
    {
      if (IsFetching)
      {
        return;
      }

      var now = DateTime.UtcNow;
      // The cache counts as valid only strictly inside the window from _validTill minus _ttl up to
      // _validTill. For example, with a 300s TTL received at time T, a fetch at T+120s is skipped
      // and one at T+300s sends again. A clock set back before the window start also forces a
      // refetch.
      if (now < _validTill && now > (_validTill - _ttl))
      {
        return;
      }

      Authenticater.TryAuthenticated(() =>
      {
        // The action re-checks authentication and schedules a retry when it is absent.
        if (Authenticater.IsAuthenticated)
        {
          try
          {
            // Set before sending. It is cleared first thing in the response callback, or in the
            // catch if building or sending throws, so a failure does not block every later Fetch.
            IsFetching = true;
            new LogEventRequest_GetProperties()
              .Set_ShortCode(ShortCode)
              .SetMaxResponseTimeInSeconds(RequestTimeoutSeconds)
              .SetDurable(false)
              .Send(response =>
              {
                IsFetching = false;
                var result = FormulateResult(response);
                if (result.Error == GSError.Other)
                {
                  LogErrors(response);
                }

                if (!result.Success)
                {
                  // Only unsuccessful results retry. The missing script data and missing Property
                  // paths below just log and return.
                  RetryMe();
                  return;
                }

                var scriptData = response.ScriptData;
                if (scriptData == null)
                {
                  Debug.LogError("No script data in the GS properties response for ShortCode '" + ShortCode + "'");
                  return;
                }

                // Resets the cache before parsing. Every early return after this point leaves a
                // zero-length window, which the check in Fetch can never satisfy, so the next
                // Fetch sends again.
                _ttl = TimeSpan.Zero;
                _validTill = DateTime.UtcNow;

                var propertyData = scriptData.GetGSData(PropertyJsonKey);
                if (propertyData == null)
                {
                  Debug.LogError("No 'Property' defined in the GS properties response for ShortCode '" + ShortCode + "'");
                  return;
                }

                // If the subclass rejects the data, the cache stays invalid.
                if (OnReceivedData(propertyData) == false)
                {
                  return;
                }

                // Without this key the TTL stays zero, so each later Fetch requests again.
                if (scriptData.ContainsKey(TTLInSecondsJsonKey))
                {
                  _ttl = TimeSpan.FromSeconds(scriptData.GetLong(TTLInSecondsJsonKey).Value);
                }

                // Sets _validTill to the time of receipt plus the TTL.
                _validTill += _ttl;
              });
          }
          catch (Exception e)
          {
            IsFetching = false;
            throw e;
          }
        }
        else
        {
          Debug.LogWarning("GS not available/authenticated, will retry fetching of properties " + ShortCode);
          RetryMe();
        }
      });
    }

    /// <summary>
    /// Hands this instance to the shared properties controller's RetryFetch.
    /// </summary>
    protected void RetryMe()
    {
      Controller.RetryFetch(this);
    }

    protected void SetProperties(Dictionary<string, string> properties)
    {
      // Both helpers write to the same "gamesparks" overridden properties set, so keys from every
      // subclass share one namespace.
      var manager = RootController.Instance.PropertiesManager.GetOverriddenProperties("gamesparks");
      manager.SetProperties(properties);
    }

    protected void RemoveProperties(IEnumerable<string> keys)
    {
      var manager = RootController.Instance.PropertiesManager.GetOverriddenProperties("gamesparks");
      manager.RemoveProperties(keys);
    }

    protected abstract void RemoveMyProperties();

    /// <summary>
    /// Return true to accept the data and start the cache window; return false to leave the cache
    /// invalid.
    /// </summary>
    protected abstract bool OnReceivedData(GSData data);
  }
}
