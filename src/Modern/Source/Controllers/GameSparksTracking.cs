using GameSparks;
using GameSparks.Core;
using MELROREN.Track;

using StorageDict = System.Collections.Generic.Dictionary<string, object>;

namespace MELROREN.GameSparks
{
  public enum GameSparksTrackingEvents
  {
    FirstEnduranceBattleStarted,
    EnduranceBattleWon,
    EnduranceBattleLost
  }

  /// <summary>
  /// The events the game tracks for its backend. No backend event takes them, so they go on to the game's own tracking,
  /// the event as the action and its data as the label.
  /// </summary>
  public class GameSparksTracking
  {
    public GameSparksTracking(GameSparksAuthenticator authenticator, StorageDict storage)
    {
    }

    public StorageDict Serialize()
    {
      return new StorageDict();
    }

    public void Delete()
    {
    }

    public void Track(GameSparksTrackingEvents trackingEvent, GSData data = null)
    {
      Tracking.Instance.TrackEvent(new EventBuilder(EventIDs.GameSparksEvent)
        .FormatAction(trackingEvent)
        .FormatLabel(data == null ? string.Empty : data.JSON));
    }
  }
}
