// Stand-in for the GameSparks SDK's platform interfaces for timers and web sockets, which the SDK's test-platform
// interfaces (IControlledTimer, IControlledWebSocket) extend; nothing else uses them.
namespace GameSparks
{
	public interface IGameSparksTimer { }

	public interface IGameSparksWebSocket { }
}
