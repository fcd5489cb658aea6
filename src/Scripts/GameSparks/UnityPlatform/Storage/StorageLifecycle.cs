/*
 * Names the lifetimes stored data can have: Forever, Player, Game, Session and Purchases.
 */
namespace IXBERO.Storage
{
	public enum StorageLifecycle {
		Forever,
		Player,
		Game,
		Session,
		Purchases
	}
}
