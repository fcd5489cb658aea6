/*
 * A GameSparks web socket with an id whose events callers raise through the Trigger methods.
 */
namespace GameSparks.Platforms {
	public interface IControlledWebSocket : IGameSparksWebSocket {
		int SocketId { get; }
		void TriggerOnClose();
		void TriggerOnOpen();
		void TriggerOnError(string message);
		void TriggerOnMessage(string message);
		bool Update();
	}
}
