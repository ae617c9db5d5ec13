/// <summary>
/// Type of a boss-fight websocket message, from its "cmd" (WsBossMessage.messageType).
/// </summary>
public enum WsBossMessageType
{
	Update,
	Join,
	Error,
	End,
	BeginBattle,
	FinishBattle,
	LastHit,
	Revival,
	XDamage,
	Steal,
	LostPoint
}
