namespace MELROREN.UI
{
	/// <summary>
	/// By what values the cards should be sorted
	/// </summary>
	public enum SortCriterium
	{
		EnergyCost,
		DeployTime,
		Health,
		AttackTime,
		Damage,
		DamagePerSecond,
	}
}
