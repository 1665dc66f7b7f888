/*
 * Venom bar stat with no behaviour beyond StatAbility; it requires PoisonAttack.
 */
using UnityEngine;

[Prefix("Бар яда")]
[RequiredAbility(typeof(PoisonAttack))]
public class Venom : StatAbility
{

}
