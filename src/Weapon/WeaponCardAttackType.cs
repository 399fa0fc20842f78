/*
 * Serializable weapon card attack kinds: Damage is 0, Heal is 1 and Pool is 2.
 */
using System;

[Serializable]
public enum WeaponCardAttackType
{
	Damage,
	Heal,
	Pool
}
